/*
 * Query codes, serialised as the data contract "Question type". All values lie from 0x01 to 0x4A,
 * so none overlaps an ORDER_TYPE code.
 */
using System.Runtime.Serialization;

namespace IxvoNix.Connect.Enums
{
    /// <summary>
    /// Declaration order is not numeric order, so lookups must go by value; CALENDAR, for example,
    /// is 0x10.
    /// </summary>
    [DataContract(Name = "Question type")]
    public enum QUESTION_TYPE
    {
        [EnumMember]
        TIME = 0x01,
        [EnumMember]
        LABEL = 0x02,
        [EnumMember]
        PROGRAM_VER = 0x03,
        [EnumMember]
        SERIAL = 0x09,
        [EnumMember]
        CONFIGURATION = 0x04,
        [EnumMember]
        BUFFERS = 0x05,
        [EnumMember]
        PASSWORD = 0x06,
        [EnumMember]
        LP_COUNTER = 0x07,
        [EnumMember]
        WHOIS = 0x09,
        [EnumMember]
        PRESENCE = 0x08,
        [EnumMember]
        EVENTS_0A = 0x0A,
        [EnumMember]
        EVENTS_4A = 0x4A,
        [EnumMember]
        CALENDAR = 0x10,
        [EnumMember]
        LOGIC_POINTS = 0x0F,
        [EnumMember]
        VIRT_MLC_CONF = 0x24,
        [EnumMember]
        VIRT_MLC_TEXT = 0x22,
        [EnumMember]
        VIRT_MLC_BUFFERS = 0x25,
        [EnumMember]
        READ_FLASH = 0x12
    };
}
