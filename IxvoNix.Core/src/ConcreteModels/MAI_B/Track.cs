/*
 * Holds the settings of one MAI_B track as Copy-marked properties over private fields, with each
 * setter going through the base class's SetProperty. Two nested enums give the unit and the
 * measuring range, and their member order is their encoding. None of these properties carries a
 * Parameter attribute, and neither constructor sets anything beyond what TrackBase does.
 */
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MAI_B
{
    public class Track : TrackBase, ICopyable
    {
        /// <summary>
        /// Stored as one raw byte per track, so the member order must match the device codes
        /// starting at 0.
        /// </summary>
        public enum Units
        {
            [System.ComponentModel.Description("A")]
            A,
            [System.ComponentModel.Description("V")]
            V,
            [System.ComponentModel.Description("kV")]
            kV,
            [System.ComponentModel.Description("mA")]
            mA,
            [System.ComponentModel.Description("µA")]
            µA
        }

        /// <summary>
        /// Cast directly to and from a device byte, so the member order is the encoding.
        /// Descriptions are only display text.
        /// </summary>
        public enum Ranges
        {
            [System.ComponentModel.Description("-20 + 20 mA")]
            TwentyTwenty,
            [System.ComponentModel.Description("4 + 20 mA")]
            FourTwenty,
            [System.ComponentModel.Description("-10 + 10 V")]
            TenTen,
            [System.ComponentModel.Description("1 + 20 V")]
            OneTen,
            [System.ComponentModel.Description("0 + 20 mA")]
            ZeroTwenty
        }

       
        [Copy]
        public Units Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }

        /// <summary>
        /// A plain ushort with no bounds checked here, so any value from 0 to 65535 is accepted;
        /// the same holds for the other ushort settings.
        /// </summary>
        [Copy]
        public ushort AParameter
        {
            get => aParameter;
            set => SetProperty(ref aParameter, value);
        }

        [Copy]
        public ushort BParameter
        {
            get => bParameter;
            set => SetProperty(ref bParameter, value);
        }
        
        [Copy]
        public ushort BCalibration
        {
            get => bCalibration;
            set => SetProperty(ref bCalibration, value);
        }

        [Copy]
        public ushort ACalibration
        {
            get => aCalibration;
            set => SetProperty(ref aCalibration, value);
        }

        [Copy]
        public Ranges Range
        {
            get => range;
            set => SetProperty(ref range, value);
        }

        [Copy]
        public ushort Ratio
        {
            get => ratio;
            set => SetProperty(ref ratio, value);
        }

        [Copy]
        public bool Symmetry
        {
            get => symmetry;
            set => SetProperty(ref symmetry, value);
        }

        /// <summary>
        /// Until they are set, Unit reads as A, Range as TwentyTwenty, the numbers as 0 and
        /// Symmetry as false.
        /// </summary>
        private Units unit;
        private ushort aParameter;
        private ushort bParameter;
        private ushort bCalibration;
        private ushort aCalibration;
        private Ranges range;
        private ushort ratio;
        private bool symmetry;

        [JsonConstructor]
        private Track() : base()
        {

        }

        /// <summary>
        /// The body is empty, so a new track starts with the field defaults above.
        /// </summary>
        public Track(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {

        }

        /// <summary>
        /// Computed on each read, so it always returns typeof(Track).
        /// </summary>
        [Copy]
        public Type Type => typeof(Track);

        [Copy]
        public Type ParentType => typeof(MAI_B_Model);
    }
}
