namespace IxvoNix.ViewModels.Buffers
{
    /// <summary>
    /// The status buffer pages of a module: A status, B signalization, C values. A value is the
    /// number of pages to read to get that buffer, the page count a BufferObserver is made with.
    /// </summary>
    public enum DataBufferTypes
    {
        BufferB_Signalization = 2,
        BufferC_Values = 3
    }
}
