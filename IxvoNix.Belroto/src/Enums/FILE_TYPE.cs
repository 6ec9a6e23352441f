namespace IxvoNix.Belroto.Enums
{
    /// <summary>
    /// Data file format named in a COMTRADE configuration file.
    /// </summary>
    public enum FILE_TYPE
    {
        ASCII,
        BINARY
    }
}
