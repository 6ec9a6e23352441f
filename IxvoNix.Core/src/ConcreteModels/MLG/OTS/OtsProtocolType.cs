/*
 * Protocol choices numbered 0 to 3 in order: a slave role, IEC 60870-5-103, NMEA, and a master
 * role.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS
{
    public enum OtsProtocolType
    {
        [Description("TALMEREN Slave")]
        TalmerenSlave,
        [Description("IEC60870-5-103")]
        Iec103,
        [Description("NMEA")]
        NMEA,
        [Description("TALMEREN Master")]
        TalmerenMaster
    }
}
