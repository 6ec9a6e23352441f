/*
 * Modbus function codes placed in the second byte of each request.
 */
namespace IxvoNix.Connect.Protocols.Modbus
{
    public enum ModbusAccess
    {
        ReadRegister = 0x03,
        WriteRegister = 0x10,
        ReadWriteRegister = 0x17
    }
}
