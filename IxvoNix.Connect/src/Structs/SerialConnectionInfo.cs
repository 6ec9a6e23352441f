using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Structs
{
    /// <summary>
    /// Serial line settings of a connection.
    /// </summary>
    public class SerialConnectionInfo : ConnectionInfo
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public PARITY Parity { get; set; }
        public STOP_BITS StopBits { get; set; }
    }
}
