namespace Common.Library
{
    /// <summary>
    /// Reads and writes single bits and bit fields of the integer words in device frames. Bit 0 is
    /// the least significant bit; a field runs from its first bit up to, not including, its end.
    /// </summary>
    public static class BitUtils
    {
        public static bool IsBitSet(this byte value, int bit)
        {
            return ((value >> bit) & 1) != 0;
        }

        public static bool IsBitSet(this ushort value, int bit)
        {
            return ((value >> bit) & 1) != 0;
        }

        public static bool IsBitSet(this int value, int bit)
        {
            return ((value >> bit) & 1) != 0;
        }

        public static bool IsBitSet(this uint value, int bit)
        {
            return ((value >> bit) & 1) != 0;
        }

        public static bool IsBitSet(this ulong value, int bit)
        {
            return ((value >> bit) & 1) != 0;
        }

        /// <summary>
        /// Sets the bit when state is true and clears it when false. Callers also reach ToggleBit
        /// unqualified through `using static`, which extension methods do not serve, so the
        /// extension form x.ToggleBit(bit, state) is in BitExtensions.
        /// </summary>
        public static void ToggleBit(ref byte value, int bit, bool state)
        {
            value = state ? (byte)(value | (1 << bit)) : (byte)(value & ~(1 << bit));
        }

        public static void ToggleBit(ref ushort value, int bit, bool state)
        {
            value = state ? (ushort)(value | (1 << bit)) : (ushort)(value & ~(1 << bit));
        }

        public static void ToggleBit(ref int value, int bit, bool state)
        {
            value = state ? value | (1 << bit) : value & ~(1 << bit);
        }

        public static void ToggleBit(ref uint value, int bit, bool state)
        {
            value = state ? value | (1u << bit) : value & ~(1u << bit);
        }

        public static void ToggleBit(ref ulong value, int bit, bool state)
        {
            value = state ? value | (1ul << bit) : value & ~(1ul << bit);
        }

        public static void SetBit(this ref byte value, int bit)
        {
            value |= (byte)(1 << bit);
        }

        public static void SetBit(this ref int value, int bit)
        {
            value |= 1 << bit;
        }

        public static void ClearBit(this ref byte value, int bit)
        {
            value &= (byte)~(1 << bit);
        }

        /// <summary>
        /// Returns bits firstBit up to, not including, bit length, shifted down to bit 0:
        /// TakeBits(0b1011_0000, 4, 6) gives 0b11. The second bound is an end position, which
        /// equals the field width only when firstBit is 0.
        /// </summary>
        public static int TakeBits(this byte value, int firstBit, int length)
        {
            return ExtractBits(value, firstBit, length);
        }

        public static int TakeBits(this ushort value, int firstBit, int length)
        {
            return ExtractBits(value, firstBit, length);
        }

        private static int ExtractBits(int value, int firstBit, int end)
        {
            return (value >> firstBit) & ((1 << (end - firstBit)) - 1);
        }

        /// <summary>
        /// Copies count bits starting at startBit from source into target and leaves the other
        /// bits of target alone. The source value is already shifted into place: copying 0b10 into
        /// bits 13 and 14 takes source (0b10 &lt;&lt; 13).
        /// </summary>
        public static void CopyBits(this ref byte target, byte source, int startBit, int count)
        {
            int mask = ((1 << count) - 1) << startBit;
            target = (byte)((target & ~mask) | (source & mask));
        }

        public static void CopyBits(this ref ushort target, ushort source, int startBit, int count)
        {
            int mask = ((1 << count) - 1) << startBit;
            target = (ushort)((target & ~mask) | (source & mask));
        }

        /// <summary>
        /// Eight flags with element i holding bit i, least significant first.
        /// </summary>
        public static bool[] GetBits(this byte value)
        {
            var bits = new bool[8];

            for (int i = 0; i < bits.Length; i++)
            {
                bits[i] = IsBitSet(value, i);
            }

            return bits;
        }

        /// <summary>
        /// The reverse order of GetBits: the first element is the most significant bit, so
        /// { true, false, false } gives 0b100. More than eight flags keep only the last eight.
        /// </summary>
        public static byte MergeBitsToByte(this bool[] bits)
        {
            int result = 0;

            foreach (bool bit in bits)
            {
                result = (result << 1) | (bit ? 1 : 0);
            }

            return (byte)result;
        }

        /// <summary>
        /// Joins two bits of value into a two-bit number, highBit giving 2 and lowBit giving 1.
        /// </summary>
        public static int MergeBits(byte value, int highBit, int lowBit)
        {
            return (IsBitSet(value, highBit) ? 2 : 0) | (IsBitSet(value, lowBit) ? 1 : 0);
        }

        /// <summary>
        /// Position of the lowest set bit, counted from 0; -1 when no bit is set.
        /// </summary>
        public static int GetFirstSetBitPos(byte value)
        {
            for (int i = 0; i < 8; i++)
            {
                if (IsBitSet(value, i))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
