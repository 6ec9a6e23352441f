/*
 * Transport roles numbered 0 to 3: TCP client, TCP server, mixed TCP and UDP.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConnectionPorts.Enums
{
    public enum PORT_CONFIG_TYPE
    {
        [Description("Klient TCP")]
        TCP_Client,
        [Description("Serwer TCP")]
        TCP_Server,
        [Description("Mixed TCP")]
        TCP_Mix,
        [Description("UDP")]
        UDP
    }
}
