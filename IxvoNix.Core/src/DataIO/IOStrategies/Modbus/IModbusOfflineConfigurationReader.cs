/*
 * Reads the bytes of one memory sector with no connection argument, unlike the online fetcher.
 */
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus
{
    public interface IModbusOfflineConfigurationReader
    {
        byte[] ReadSectorData(MemorySector sector);
    }
}
