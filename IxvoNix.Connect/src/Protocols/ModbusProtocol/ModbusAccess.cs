/*
 * The values are the Modbus function codes, for example 3 to read registers and 16 to write
 * several.
 */
namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    /// <summary>
    /// Modbus functions
    /// </summary>
    public enum ModbusAccess
    {
        ReadRegister = 3,
        WriteSingleCoil = 5,
        WriteSingleRegister = 6,
        WriteRegister = 16,
        ReadWriteRegister = 23
    }
}
