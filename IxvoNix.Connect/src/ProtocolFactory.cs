/*
 * Maps a protocol type to a new protocol instance, so every call returns a separate object with
 * its own Faults, Count, handler chain and logger; an enum value outside the two known cases
 * throws ArgumentException.
 */
using IxvoNix.Connect.Protocols.Modbus;
using IxvoNix.Connect.Protocols.TALMEREN;
using System;

namespace IxvoNix.Connect
{
    public class ProtocolFactory
    {
        public static IProtocol CreateProtocol(CONNECTIONPROTOCOLTYPE type)
        {
            switch (type)
            {
                case CONNECTIONPROTOCOLTYPE.TALMEREN:
                    var talmeren = new TALMERENProtocol();
                    return talmeren;

                case CONNECTIONPROTOCOLTYPE.MODBUS_TCP:
                    var mod = new ModbusProtocol();
                    return mod;

                default:
                    throw new ArgumentException("Specified protocol does not exist");
            }
        }
    }
}
