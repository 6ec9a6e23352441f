using System;
using Common.Library;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interfaces;

namespace IxvoNix.ViewModels.Events.Translators
{
    /// <summary>
    /// Reads one event record of a CZAZNT device (registers high byte first). The first 16 bytes
    /// are common: 0-1 year, 2 month, 3 day, 4 hour, 5 minute, 6-7 milliseconds of the minute;
    /// 8-11 the event code, low register first (the order the device's description table takes
    /// it); 12 the register (<see cref="ModbusEventSource"/>), 13 the group
    /// (<see cref="ModbusEventGroup"/>), 14 module id, 15 module address. The code's bits 0-7 hold
    /// the target function, bits 8-11 the phase (0 none, or the state of a switch) and bits 12-13 the kind
    /// (<see cref="EVENT_TYPE"/>). An excitation record (64 bytes) goes on with the duration in
    /// seconds at 16 and the 11 measured parameters at 20, floats in the device's word order.
    /// </summary>
    public class CZAZNTEventReportTranslator : IEventReportTranslator
    {
        private const int EVENT_RECORD_LENGTH = 16;
        private const int VALUES_RECORD_LENGTH = 64;
        private const int DURATION_INDEX = 16;
        private const int PARAMETERS_INDEX = 20;

        public EventReport Translate(byte[] data)
        {
            if (data == null || data.Length < EVENT_RECORD_LENGTH)
            {
                throw new ArgumentException($"Event record must hold at least {EVENT_RECORD_LENGTH} bytes.");
            }

            var millisecondsOfMinute = data.ToUInt16(6, Endianness.BigEndian);
            var occuredTime = new DateTime(data.ToUInt16(0, Endianness.BigEndian), data[2], data[3], data[4], data[5], 0)
                .AddMilliseconds(millisecondsOfMinute);

            var code = data.ToUInt16(8, Endianness.BigEndian) | ((uint)data.ToUInt16(10, Endianness.BigEndian) << 16);
            var phase = (code >> 8) & 0x0F;

            ModbusEventReport report = data.Length >= VALUES_RECORD_LENGTH
                ? CreateValuesReport(data, occuredTime, phase)
                : new ModbusEventReport(occuredTime);

            report.Code = code;
            report.TargetFunction = code & 0xFF;
            report.Phase = phase;
            report.EventType = (EVENT_TYPE)((code >> 12) & 0x03);
            report.SourceType = (ModbusEventSource)data[12];
            report.Group = (ModbusEventGroup)data[13];
            report.ModuleId = data[14];
            report.ModuleAddress = data[15];

            return report;
        }

        private static ModbusValuesEventReport CreateValuesReport(byte[] data, DateTime occuredTime, uint phase)
        {
            var report = new ModbusValuesEventReport(occuredTime)
            {
                Duration = data.ToFloat(DURATION_INDEX, Endianness.MidBigEndian),
                Phases = phase > 0 ? new[] { (int)phase } : new int[0]
            };

            for (var i = 0; i < report.Parameters.Length; i++)
            {
                report.Parameters[i].Value = data.ToFloat(PARAMETERS_INDEX + i * sizeof(float), Endianness.MidBigEndian);
            }

            return report;
        }
    }
}
