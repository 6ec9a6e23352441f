/*
 * Modbus conversion kinds, with Static as 0 and Measurement as 1.
 */
namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum ModbusConversionType
    {
        Static, 
        Measurement
    }
}
