namespace Common.Library
{
    /// <summary>
    /// Members number from 0 in this order, so reordering changes any stored numeric value.
    /// </summary>
    public enum Endianness
    {
        LittleEndian,
        BigEndian,
        MidBigEndian,
        MidLittleEndian
    }
}
