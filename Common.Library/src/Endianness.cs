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
        MidLittleEndian,

        // The other names the callers use for the same orders.
        Little = LittleEndian,
        little = LittleEndian,
        Small = LittleEndian,
        Big = BigEndian,
        big = BigEndian,
        BIG = BigEndian,
        Middle = MidBigEndian,
        MixedEndian = MidBigEndian
    }
}
