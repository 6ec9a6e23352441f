/*
 * Extends the generic configuration writer with a Modbus write of sector data, described by one
 * request and sent over a connection, which returns success.
 */
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using IxvoNix.Core.DataIO.Requests.Modbus;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public interface IModbusConfigurationWriter : IConfigurationWriter
    {
        Task<bool> WriteSectorData(DeviceConnection conn, ModbusWriteRequest request, CancellationToken ct);
    }
}
