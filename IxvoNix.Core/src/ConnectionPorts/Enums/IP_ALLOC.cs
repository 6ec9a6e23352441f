/*
 * IP address assignment, where STATIC is 1 and DHCP is 2, leaving 0 unassigned.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConnectionPorts.Enums
{
    public enum IP_ALLOC
    {
        [Description("Statyczne")]
        STATIC = 1,
        [Description("Dynamiczne")]
        DHCP = 2
    }
}
