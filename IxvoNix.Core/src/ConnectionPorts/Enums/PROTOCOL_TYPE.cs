/*
 * Communication protocols numbered 0 to 4 by declaration order, including IEC 60870-5-103, Modbus
 * RTU, Modbus TCP and NMEA.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConnectionPorts.Enums
{
    public enum PROTOCOL_TYPE
    {
        [Description("TALMEREN")]
        TALMEREN,
        [Description("IEC60870-5-103")]
        IEC60870_5_103,
        [Description("Modbus RTU")]
        MODBUS_RTU,
        [Description("Modbus TCP")]
        MODBUS_TCP,
        [Description("NMEA")]
        NMEA
    }
}
