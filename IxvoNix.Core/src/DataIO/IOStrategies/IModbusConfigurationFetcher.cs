/*
 * Extends the generic configuration fetcher with a Modbus read of one memory sector as a list of
 * byte blocks, and a read of a set number.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public interface IModbusConfigurationFetcher : IConfigurationFetcher
    {
        /// <summary>
        /// setNum defaults to 0 when the caller does not name a set.
        /// </summary>
        Task<List<byte[]>> FetchSectorDataAsync(DeviceConnection conn, MemorySector sector, CancellationToken ct, int setNum = 0);
        /// <summary>
        /// Takes the concrete fetcher class as its first argument, not this interface.
        /// </summary>
        Task<int> FetchSetNumberAsync(ModbusDeviceConfigurationFetcher fetcher, DeviceConnection connection);
    }
}
