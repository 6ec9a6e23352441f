/*
 * Chooses whether a combined port runs as serial, which is 0, or as Ethernet, which is 1.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConnectionPorts.Enums
{
    public enum COMBO_PORT_MODE
    {
        [Description("Port szeregowy")]
        SERIALPORT,
        [Description("Port sieciowy")]
        ETHERNET
    }
}
