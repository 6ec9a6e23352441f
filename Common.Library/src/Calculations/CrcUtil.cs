/*
 * Reverses the bit order of fixed-width values; the CRC classes use it to reflect input bytes and
 * final registers. Each method walks every bit position i and, when bit i is set, sets bit width −
 * 1 − i in the result, so bit 0 trades places with the top bit.
 */
using System;

namespace Common.Library.Calculations
{
    public class CrcUtil
    {
        /// <summary>
        /// Example: 0x12 (0001 0010) becomes 0x48 (0100 1000).
        /// </summary>
        public static byte Reflect8(byte val)
        {
            byte resByte = 0;

            for (int i = 0; i < 8; ++i)
            {
                if ((val & (1 << i)) != 0)
                {
                    resByte |= (byte)(1 << (7 - i));
                }
            }

            return resByte;
        }

        public static ushort Reflect16(ushort val)
        {
            ushort resUShort = 0;

            for (int i = 0; i < 16; ++i)
            {
                if ((val & (1 << i)) != 0)
                {
                    resUShort |= (ushort)(1 << (15 - i));
                }
            }

            return resUShort;
        }

        public static uint Reflect32(uint val)
        {
            uint resUInt = 0;

            for (int i = 0; i < 32; ++i)
            {
                if ((val & (1 << i)) != 0)
                {
                    resUInt |= (uint)(1 << (31 - i));
                }
            }

            return resUInt;
        }

        public static ulong Reflect64(ulong val)
        {
            ulong resULongLong = 0;

            for (int i = 0; i < 64; ++i)
            {
                if ((val & ((ulong)1 << i)) != 0)
                {
                    resULongLong |= (ulong)1 << (63 - i);
                }
            }

            return resULongLong;
        }

        /// <summary>
        /// Reflects only the low len bits and drops the rest: ReflectGeneral(0x1F, 4) gives 0xF,
        /// and ReflectGeneral(0x3, 4) gives 0xC. A len above 32 throws, and a len of zero or less
        /// returns 0.
        /// </summary>
        public static uint ReflectGeneral(uint val, int len)
        {
            if (len > 32)
            {
                throw new ArgumentException("Parameter len too large. Only 32bit or less supported.");
            }

            uint res = 0;

            for (int i = 0; i < len; ++i)
            {
                if ((val & ((uint)1 << i)) != 0)
                {
                    res |= (uint)1 << (len - 1 - i);
                }
            }

            return res;
        }

    }
}
