/*
 * Serves sector data for offline Modbus configuration, keyed by sector header. A sector's bytes
 * come from the primary dictionary first, then from the default dictionary, and otherwise from a
 * zero-filled buffer.
 */
using System;
using System.Collections.Generic;

using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;

namespace IxvoNix.Core.DataIO.FileHandlers.Writing.Services
{
    public class ModbusSectorsOfllineReader : IModbusOfflineConfigurationReader
    {
        private readonly IReadOnlyDictionary<string, byte[]> _data;
        private readonly IReadOnlyDictionary<string, byte[]> _default;

        public ModbusSectorsOfllineReader(IReadOnlyDictionary<string, byte[]> data, IReadOnlyDictionary<string, byte[]> defaultData)
        {
            if (data == null)
                throw new ArgumentException("Data cannot be null.");
            _data = data;
            _default = defaultData;
        }

        public byte[] ReadSectorData(MemorySector sector)
        {
            // Returns the stored array itself rather than a copy.
            if (_data.ContainsKey(sector.Header))
                return _data[sector.Header];

            if (_default.ContainsKey(sector.Header))
                return _default[sector.Header];

            // The buffer holds two bytes per register, so a sector of 10 registers gets 20 zero
            // bytes.
            return CreateEmptyData(sector.RegistersCount);
        }

        private byte[] CreateEmptyData(ushort registersCount)
        {
            return new byte[registersCount * 2];
        }
    }
}
