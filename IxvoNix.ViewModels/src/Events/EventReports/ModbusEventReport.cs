/*
 * Concrete report for Modbus events that adds group, function, module, phase and source-type
 * details to the inherited fields. Only the inherited properties carry CSV attributes; the added
 * ones have none, and construction follows the base class's two ways of setting the time.
 */
using System;
using IxvoNix.Core.DataIO.FileHandlers.CSV;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.Filters;

namespace IxvoNix.ViewModels.Events.EventReports
{
    [CSVSerializable("")]
    public class ModbusEventReport : EventReport
    {
        public ModbusEventGroup Group { get; set; }
        public uint TargetFunction { get; set; }
        public uint ModuleId { get; set; }
        public string ModuleName { get; set; }
        public uint ModuleAddress { get; set; }
        public uint Phase { get; set; }
        public ModbusEventSource SourceType { get; set; }

        public ModbusEventReport()
        {
        }

        public ModbusEventReport(DateTime occuredTime) : base(occuredTime)
        {
        }

        /// <summary>
        /// The text form shows only the code and the occurrence time to the millisecond; none of
        /// the Modbus-specific details appear in it.
        /// </summary>
        public override string ToString()
        {
            return $"Zdarzenie, kod {this.Code}, data {this.OccuredTime:yyyy-MM-dd HH:mm:ss.fff}";
        }
    }
}
