namespace IxvoNix.Connect.Structs
{
    /// <summary>
    /// Network endpoint of a connection.
    /// </summary>
    public class EthernetConnectionInfo : ConnectionInfo
    {
        public string Address { get; set; }
        public int Port { get; set; }
    }
}
