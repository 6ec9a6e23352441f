/*
 * Reads and sets a device clock over Modbus using the two memory sectors of the device's
 * DateAndTime definition. Sector 0 carries the date (year, month, day, day of week) and sector 1
 * the time (hour, minute, second, millisecond). Each value is a little-endian 16-bit number,
 * giving eight bytes per sector. Fetch reads sector 0 then sector 1 into one 16-byte buffer and
 * parses it. Set builds both arrays from the current UTC clock and writes the time sector before
 * the date sector.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.ConcreteModels.MLG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.Time
{
    public class ModbusTimeSyncStrategy : ITimeStrategy
    {
        public async Task<bool> FetchTimeAsync(MLGBase obj, CancellationToken ct)
        {
            // Requires obj to be a ZLGBase, because its DateAndTime sectors supply the register
            // addresses.
            var nmz = obj as ZLGBase;
            if (nmz.DateAndTime.MemorySectors.Count != 2)
                throw new ArgumentException("Not enough memory sectors for reading date and time");

            // Only the first read-register range of each sector is used.
            var tmOrderRead = nmz.DateAndTime.MemorySectors[0].GetAdresses(ModbusAccess.ReadRegister)[0];
            var tmValueRead = nmz.DateAndTime.MemorySectors[1].GetAdresses(ModbusAccess.ReadRegister)[0];

            var askTime = ModbusFrameFactory.Create(null,
                obj.Connection.DeviceInterfaceAddress,
                ModbusAccess.ReadRegister,
                tmValueRead.StartAddress,
                tmValueRead.RegistersCount,
                0, 0);
            var setTime = ModbusFrameFactory.Create(null,
                obj.Connection.DeviceInterfaceAddress,
                ModbusAccess.ReadRegister,
                tmOrderRead.StartAddress,
                tmOrderRead.RegistersCount,
                0, 0);

            List<byte> dateTimeData = new List<byte>();

            // Sector 0 is read first because its bytes must fill the first eight bytes of the
            // buffer, where the parser expects the date.
            var setTimeResult = await obj.Connection.ExchangeReadAsync(setTime, REQUEST_TYPE.READ, ct, 3);
            if (setTimeResult != null)
            {
                // Only bytes after the first four of each reply are kept. A failed read
                // contributes nothing, which makes the length check below fail.
                dateTimeData.AddRange(setTimeResult.Skip(4));
            }

            var askTimeResult = await obj.Connection.ExchangeReadAsync(askTime, REQUEST_TYPE.READ, ct, 3);
            if (askTimeResult != null)
            {
                dateTimeData.AddRange(askTimeResult.Skip(4));
            }

            // 16 = 8 date bytes + 8 time bytes. Any other total returns false and leaves obj.Time
            // unchanged.
            if (dateTimeData.Count != 16)
                return false;

            var dateTime = ParseModbusDateTime(dateTimeData.ToArray());
            // Out-of-range fields, such as month 13, give null, so the time becomes MinValue and
            // the method returns false.
            obj.Time = dateTime ?? DateTime.MinValue;

            return dateTime.HasValue;
        }

        public async Task<bool> SetTimeAsync(MLGBase obj, CancellationToken ct)
        {
            var nmz = obj as ZLGBase;
            if (nmz.DateAndTime.MemorySectors.Count != 2)
                throw new ArgumentException("Not enough memory sectors for reading date and time");

            // The writes target the same register ranges that the fetch path reads.
            var tmOrderWrite = nmz.DateAndTime.MemorySectors[0].GetAdresses(ModbusAccess.ReadRegister)[0];
            var tmValueWrite = nmz.DateAndTime.MemorySectors[1].GetAdresses(ModbusAccess.ReadRegister)[0];

            // Index 0 holds the date bytes and index 1 the time bytes, matching sectors 0 and 1.
            List<byte[]> arrays = ParseModbusDateTime();

            var setTime = ModbusFrameFactory.Create(arrays[1],
                obj.Connection.DeviceInterfaceAddress,
                ModbusAccess.WriteRegister,
                0, 0,
                tmValueWrite.StartAddress, tmValueWrite.RegistersCount);
            var sendOrder = ModbusFrameFactory.Create(arrays[0],
                obj.Connection.DeviceInterfaceAddress,
                ModbusAccess.WriteRegister,
                0, 0,
                tmOrderWrite.StartAddress, tmOrderWrite.RegistersCount);

            // Each write counts any non-null reply as success. The date write is attempted even if
            // the time write failed, and the method returns true only when both succeeded.
            var dataWritten = await obj.Connection.ExchangeWriteAsync(setTime, d => d != null, ct, 3);
            var orderWritten = await obj.Connection.ExchangeWriteAsync(sendOrder, d => d != null, ct, 3);

            return dataWritten && orderWritten;
        }

        private static List<byte[]> ParseModbusDateTime()
        {
            // Written in UTC, whereas the fetched value is built without a time zone kind.
            var now = DateTime.Now.ToUniversalTime();

            var rawDate = new byte[8];
            var rawTime = new byte[8];

            Translator.InsertUInt16(Convert.ToUInt16(now.Year), rawDate, 0, Endianness.LittleEndian);
            Translator.InsertUInt16(Convert.ToUInt16(now.Month), rawDate, 2, Endianness.LittleEndian);
            Translator.InsertUInt16(Convert.ToUInt16(now.Day), rawDate, 4, Endianness.LittleEndian);
            // DayOfWeek is stored as its enum number, from Sunday = 0 to Saturday = 6. The read
            // path skips these bytes.
            Translator.InsertUInt16(Convert.ToUInt16(now.DayOfWeek), rawDate, 6, Endianness.LittleEndian);

            Translator.InsertUInt16(Convert.ToUInt16(now.Hour), rawTime, 0, Endianness.LittleEndian);
            Translator.InsertUInt16(Convert.ToUInt16(now.Minute), rawTime, 2, Endianness.LittleEndian);
            Translator.InsertUInt16(Convert.ToUInt16(now.Second), rawTime, 4, Endianness.LittleEndian);
            Translator.InsertUInt16(Convert.ToUInt16(now.Millisecond), rawTime, 6, Endianness.LittleEndian);

            // For example, month 12 is stored as bytes 0C 00 at offsets 2–3 of the date array.
            return new List<byte[]>(new byte[][]{ rawDate, rawTime });
        }


        private static DateTime? ParseModbusDateTime(byte[] data)
        {
            var year = Translator.ToUInt16(data, 0, Endianness.LittleEndian);
            var month = Translator.ToUInt16(data, 2, Endianness.LittleEndian);
            var day = Translator.ToUInt16(data, 4, Endianness.LittleEndian);

            // The time fields start at offset 8, just after the eight date bytes that include the
            // unused day-of-week value.
            var hour = Translator.ToUInt16(data, 8, Endianness.LittleEndian);
            var minute = Translator.ToUInt16(data, 10, Endianness.LittleEndian);
            var second = Translator.ToUInt16(data, 12, Endianness.LittleEndian);
            var milisecond = Translator.ToUInt16(data, 14, Endianness.LittleEndian);

            try
            {
                // The DateTime constructor throws for invalid combinations such as day 31 in a
                // 30-day month. That exception becomes the null result.
                return new DateTime(year, month, day, hour, minute, second, milisecond);
            }
            catch
            {
            }

            return null;
        }
    }
}
