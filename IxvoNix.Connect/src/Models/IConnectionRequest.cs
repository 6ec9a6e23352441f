/*
 * Settings contract that ConnectionRequest implements and that IConnection.Specification exposes.
 */
using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Models
{
    public interface IConnectionRequest
    {
        /// <summary>
        /// Every member has a setter, so any holder of the interface can change the settings.
        /// </summary>
        PROTOCOL_TYPE Protocol { get; set; }
        MEDIUM_TYPE Medium { get; set; }
        int Timeout { get; set; }
        string Address { get; set; }
        int Port { get; set; }
        string PortName { get; set; }
        int BaudRate { get; set; }
        PARITY Parity { get; set; }
        int DataBits { get; set; }
        STOP_BITS StopBits { get; set; }
    }
}
