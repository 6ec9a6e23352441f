/*
 * Lists the transport kinds, as a data contract with display Descriptions. Values are explicit and
 * out of declaration order: the virtual serial port is 2 and Ethernet is 1.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace IxvoNix.Connect.Enums
{
    /// <summary>
    /// Enum representing transport mediums available.
    /// </summary>
    [DataContract(Name = "Medium type")]
    public enum MEDIUM_TYPE
    {
        [EnumMember]
        [Description("Port szeregowy")]
        SERIALPORT = 0,
        [EnumMember]
        [Description("Port szeregowy (Wirtualny)")]
        EM_SERIALPORT = 2,
        [EnumMember]
        [Description("Port sieciowy")]
        ETHERNET = 1
    }
}
