/*
 * Applies one Modbus write request without a connection and returns whether it succeeded.
 */
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.Requests.Modbus;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus
{
    public interface IModbusOfflineConfigurationWriter
    {
        bool Write(ModbusWriteRequest request);
    }
}
