/*
 * Command codes, serialised as the data contract "Order type". Every value has its high bit set,
 * from 0x81 to 0xAA.
 */
using System.Runtime.Serialization;

namespace IxvoNix.Connect.Enums
{
    /// <summary>
    /// Each name that QUESTION_TYPE also has is that question's value plus 0x80. For example, TIME
    /// is 0x81 against 0x01, CALENDAR is 0x90 against 0x10, and VIRT_MLC_CONF is 0xA4 against 0x24.
    /// </summary>
    [DataContract(Name = "Order type")]
    public enum ORDER_TYPE
    {
        [EnumMember]
        PROGRAM_VER = 0x83,

        [EnumMember]
        SERIAL = 0x89,

        [EnumMember]
        CONFIGURATION = 0x84,

        [EnumMember]
        BUFFERS = 0x85,

        [EnumMember]
        LP_1_WRITE = 0x87,

        [EnumMember]
        LP_2_WRITE = 0x88,

        [EnumMember]
        LP_3_WRITE = 0x89,

        [EnumMember]
        LP_ALL_WRITE = 0x8B,

        [EnumMember]
        TIME = 0x81,

        [EnumMember]
        LABEL = 0x82,

        [EnumMember]
        PASSWORD = 0x86,

        [EnumMember]
        INDUCE = 0x8A,

        [EnumMember]
        CALENDAR = 0x90,

        [EnumMember]
        VIRT_MLC_CONF = 0xA4,

        [EnumMember]
        VIRT_MLC_TEXT = 0xA2,

        [EnumMember]
        RESET = 0x8C,

        [EnumMember]
        READ_FLASH = 0x92,

        [EnumMember]
        WRITE_FLASH = 0x91,

        [EnumMember]
        INDUCE_BUILTIN = 0xAA
    }
}
