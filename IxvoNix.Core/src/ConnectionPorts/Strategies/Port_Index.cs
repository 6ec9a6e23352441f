namespace IxvoNix.Core.ConnectionPorts.Strategies
{
    /// <summary>
    /// Position of each port in the port list of a single-processor device (ATS3, SC16): two
    /// serial ports, the combo port, then USB.
    /// </summary>
    public enum Port_Index
    {
        PORT0 = 0,
        PORT1 = 1,
        PORT_COMBO = 2,
        PORT_USB = 3
    }
}
