/*
 * Lists the protocols a connection can use, as the data contract "Protocol type", each with a
 * display Description.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace IxvoNix.Connect.Enums
{
    [DataContract(Name = "Protocol type")]
    public enum PROTOCOL_TYPE
    {
        [EnumMember]
        [Description("TALMEREN")]
        TALMEREN = 0,
        [EnumMember]
        [Description("Modbus TCP")]
        MODBUS_TCP = 1,
        /// <summary>
        /// MODBUS_RTU is 3 although it is declared before IEC 60870-5-103's 2, so the values do not
        /// follow position.
        /// </summary>
        [EnumMember]
        [Description("Modbus RTU")]
        MODBUS_RTU = 3,
        [EnumMember]
        [Description("IEC 60870-5-103")]
        IEC60870_5_103 = 2,
    }
}
