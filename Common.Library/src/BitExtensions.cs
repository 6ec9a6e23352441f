namespace Common.Library
{
    /// <summary>
    /// The extension form of BitUtils.ToggleBit, for words held in variables:
    /// flags.ToggleBit(3, isBlocked).
    /// </summary>
    public static class BitExtensions
    {
        public static void ToggleBit(this ref byte value, int bit, bool state)
        {
            BitUtils.ToggleBit(ref value, bit, state);
        }

        public static void ToggleBit(this ref ushort value, int bit, bool state)
        {
            BitUtils.ToggleBit(ref value, bit, state);
        }

        public static void ToggleBit(this ref int value, int bit, bool state)
        {
            BitUtils.ToggleBit(ref value, bit, state);
        }
    }
}
