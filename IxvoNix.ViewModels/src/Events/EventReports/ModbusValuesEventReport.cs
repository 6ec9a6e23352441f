/*
 * Extends a Modbus event report with a duration, per-phase integers and a fixed set of eleven
 * parameters created at construction.
 */
using System;
using System.Linq;

namespace IxvoNix.ViewModels.Events.EventReports
{
    public class ModbusValuesEventReport : ModbusEventReport
    {
        public float Duration { get; set; }
        public EventParameter[] Parameters { get; set; }
        public int[] Phases { get; set; }

        public const int NUMBER_OF_PARAMETERS = 11;

        public ModbusValuesEventReport(DateTime occuredTime) : base(occuredTime)
        {
            // The int array only supplies eleven indexes; its zero values are discarded and the
            // names run from Parametr 1 to Parametr 11.
            Parameters = new int[NUMBER_OF_PARAMETERS].Select((_, i) => new EventParameter($"Parametr {i + 1}")).ToArray();
        }
    }
}
