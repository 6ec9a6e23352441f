/*
 * Extends the medium contract with the TcpClient behind it.
 */
using System.Net.Sockets;

namespace IxvoNix.Connect.Mediums
{
    public interface IEthernetMedium : IConnectionMedium
    {
        TcpClient Client { get; }
    }
}
