namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// Kind of the data sets a <see cref="Packet"/> holds.
    /// </summary>
    public enum DATA_TYPE
    {
        ANALOG,
        BINARY
    }
}
