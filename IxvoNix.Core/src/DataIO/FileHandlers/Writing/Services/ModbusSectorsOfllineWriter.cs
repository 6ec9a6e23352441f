/*
 * Collects sector data written during offline Modbus configuration into a caller-supplied
 * dictionary keyed by sector header, so the caller's dictionary fills as writes arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using IxvoNix.Core.DataIO.Requests.Modbus;

namespace IxvoNix.Core.DataIO.FileHandlers.Writing.Services
{
    public class ModbusSectorsOfllineWriter : IModbusOfflineConfigurationWriter
    {
        private readonly IDictionary<string, byte[]> _targetDictionary;

        public ModbusSectorsOfllineWriter(IDictionary<string, byte[]> targetDictionary)
        {
            _targetDictionary = targetDictionary;
        }

        public bool Write(ModbusWriteRequest request)
        {
            string header = request.Sector.Header;
            if (_targetDictionary.ContainsKey(header))
            {
                // Each sector may be written once; a second write with the same header throws
                // instead of overwriting.
                throw new InvalidOperationException("Sector duplicate");
            }

            // ToArray stores a new array, so the dictionary does not share the request's buffer.
            _targetDictionary.Add(header, request.Data.ToArray());
            return _targetDictionary.ContainsKey(header);
        }
    }
}
