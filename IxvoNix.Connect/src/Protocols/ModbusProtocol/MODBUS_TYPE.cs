/*
 * Modbus variants, numbered 0 and 1 by position. PROTOCOL_TYPE uses 1 and 3 for these.
 */
namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    public enum MODBUS_TYPE
    {
        TCP,
        RTU
    }
}
