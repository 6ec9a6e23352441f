/*
 * Vendor, product and version strings of a Modbus device; Empty stays the default value, all null,
 * unless code in this assembly sets it.
 */
namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionObjects
{
    public struct ModbusDeviceInfo
    {
        public static ModbusDeviceInfo Empty { get; internal set; }

        public string Vendor { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
    }
}
