using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Structs
{
    /// <summary>
    /// Settings shared by every medium: which medium, which protocol and its base timeout.
    /// </summary>
    public abstract class ConnectionInfo
    {
        public MEDIUM_TYPE Medium { get; set; }
        public PROTOCOL_TYPE Protocol { get; set; }
        public int Timeout { get; set; }
    }
}
