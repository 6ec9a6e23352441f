/*
 * Maps a measurement row through the column attributes to five properties. The subclass adds a
 * MEASUREMENT_TYPE by copying an existing record and attaching the type.
 */
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    [DatabaseObject]
    public class MeasurementRecord
    {
        [DatabaseColumn("Id")]
        public int Id { get; set; }

        [DatabaseColumn("Symbol")]
        public string Symbol { get; set; }

        [DatabaseColumn("Text")]
        public string Text { get; set; }

        [DatabaseColumn("Unit")]
        public string Unit { get; set; }

        [DatabaseColumn("Source")]
        public string Source { get; set; }

    }

    public class MeasurementRecordWithType : MeasurementRecord
    {
        public MEASUREMENT_TYPE Type { get; set; }

        /// <summary>
        /// Copies all five base properties one by one, so passing a null record throws
        /// NullReferenceException on the first read.
        /// </summary>
        public MeasurementRecordWithType(MeasurementRecord record, MEASUREMENT_TYPE type)
        {
            Id = record.Id;
            Symbol = record.Symbol;
            Unit = record.Unit;
            Text = record.Text;
            Source = record.Source;
            Type = type;
        }

        /// <summary>
        /// Private and without arguments, and marked as the constructor for JSON deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MeasurementRecordWithType()
        { }

    }
}
