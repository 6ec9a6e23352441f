/*
 * Older byte-conversion helpers for plain byte arrays that choose a layout with a bool reverse
 * flag instead of an Endianness value. The insert methods start from BitConverter.GetBytes, so the
 * bytes they write depend on the host byte order. They index the array directly, and so do the
 * LittleMidEdian readers, so the caller must leave room for the value. The other readers check for
 * null and for length and then decode with shifts, independent of the host. The LittleMidEdian
 * readers swap each byte pair into a temporary array and let BitConverter decode it in host order.
 */
using System;

namespace Common.Library
{
    /// <summary>
    /// deprecated use Translator instead
    /// </summary>
    [Obsolete()]
    public static class TranslatorUtils
    {
        /// <summary>
        /// Stores tempVal[1], [0], [3] and [2] at index through index+3. On a little-endian host, a
        /// float whose bit pattern is 0x12345678 yields 78 56 34 12 from GetBytes and is stored as
        /// 56 78 12 34, which is the MidLittleEndian layout of Translator.
        /// </summary>
        public static void InsertFloat(float value, byte[] targetArray, int index)
        {
            var tempVal = BitConverter.GetBytes(value);
            targetArray[index + 3] = tempVal[2];
            targetArray[index + 2] = tempVal[3];
            targetArray[index + 1] = tempVal[0];
            targetArray[index] = tempVal[1];
        }

        /// <summary>
        /// On a little-endian host tempVal holds the low byte first. So reverse=false stores
        /// big-endian (0x1234 becomes 12 34), and reverse=true copies host order (34 12). A
        /// big-endian host swaps both outcomes.
        /// </summary>
        public static void InsertUInt16(ushort value, byte[] targetArray, int index, bool reverse = false)
        {
            var tempVal = BitConverter.GetBytes(value);
            if (reverse)
            {
                targetArray[index + 1] = tempVal[1];
                targetArray[index] = tempVal[0];
            }
            else
            {
                targetArray[index + 1] = tempVal[0];
                targetArray[index] = tempVal[1];
            }
        }

        public static void InsertInt16(short value, byte[] targetArray, int index, bool reverse = false)
        {
            var tempVal = BitConverter.GetBytes(value);
            if (reverse)
            {
                targetArray[index + 1] = tempVal[1];
                targetArray[index] = tempVal[0];
            }
            else
            {
                targetArray[index + 1] = tempVal[0];
                targetArray[index] = tempVal[1];
            }
        }

        /// <summary>
        /// The same rule at four bytes: reverse=true copies GetBytes as it is, and reverse=false
        /// reverses it. On a little-endian host, 0x12345678 with reverse=false becomes 12 34 56 78.
        /// </summary>
        public static void InsertUInt32(uint value, byte[] targetArray, int index, bool reverse = false)
        {
            var tempVal = BitConverter.GetBytes(value);
            if (reverse)
            {
                targetArray[index + 3] = tempVal[3];
                targetArray[index + 2] = tempVal[2];
                targetArray[index + 1] = tempVal[1];
                targetArray[index] = tempVal[0];
            }
            else
            {

                targetArray[index + 3] = tempVal[0];
                targetArray[index + 2] = tempVal[1];
                targetArray[index + 1] = tempVal[2];
                targetArray[index] = tempVal[3];
            }
        }
        public static void InsertInt32(int value, byte[] targetArray, int index, bool reverse = false)
        {
            var tempVal = BitConverter.GetBytes(value);
            if (reverse)
            {
                targetArray[index + 3] = tempVal[3];
                targetArray[index + 2] = tempVal[2];
                targetArray[index + 1] = tempVal[1];
                targetArray[index] = tempVal[0];
            }
            else
            {
                targetArray[index + 3] = tempVal[0];
                targetArray[index + 2] = tempVal[1];
                targetArray[index + 1] = tempVal[2];
                targetArray[index] = tempVal[3];
            }
        }
        /// <summary>
        /// turns 2 bytes of an array into an UInt16
        /// </summary>
        public static ushort ToUInt16(byte[] array, int index, bool reverse = false)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("Input array is null");
            }
            if (array.Length < index + sizeof(ushort))
            {
                throw new System.ArgumentException("Array is too short");
            }

            // reverse=true reads index as the high byte, and reverse=false reads index+1 as the
            // high byte, so bytes 12 34 give 0x1234 and 0x3412. Convert.ToUInt16 never overflows
            // here because two bytes never exceed 0xFFFF.
            ushort val = 0;
            if (reverse)
            {
                val = System.Convert.ToUInt16((array[index] << 8) |
                        array[index + 1]);
            }
            else
            {
                val = System.Convert.ToUInt16((array[index + 1] << 8) |
                    array[index]);
            }
            return val;
        }
        public static short ToInt16(byte[] array, int index, bool reverse = false)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("Input array is null");
            }
            if (array.Length < index + sizeof(Int16))
            {
                throw new System.ArgumentException("Array is too short");
            }

            // reverse=true treats index as the low byte, and reverse=false treats it as the high
            // byte. The (short) cast of the int result makes FF FE read as -2 with reverse=false.
            if (reverse)
            {
                return (short)(array[index] |
                        (array[index + 1] << 8));
            }
            return (short)((array[index] << 8) |
                    array[index + 1]);
        }
        public static uint ToUInt32(byte[] array, int index, bool reverse = false)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("Input array is null");
            }
            if (array.Length < index + sizeof(uint))
            {
                throw new System.ArgumentException("Array is too short");
            }

            // reverse=true reads big-endian and reverse=false reads little-endian, so bytes 12 34
            // 56 78 give 0x12345678 and 0x78563412.
            if (reverse)
            {
                return ((uint)0x00 |
                        ((uint)array[index] << 24) |
                        ((uint)array[index + 1] << 16) |
                        ((uint)array[index + 2] << 8) |
                        array[index + 3]);
            }
            return ((uint)0x00 |
                    ((uint)array[index + 3] << 24) |
                    ((uint)array[index + 2] << 16) |
                    ((uint)array[index + 1] << 8) |
                    array[index]);
        }

        public static ulong ToUInt64(byte[] array, int index, bool reverse = false)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("Input array is null");
            }
            if (array.Length < index + sizeof(ulong))
            {
                throw new System.ArgumentException("Array is too short");
            }

            ulong val = 0;
            // Each byte is cast to ulong before shifting so that shifts of 32 or more apply to the
            // full 64 bits. reverse=true takes index as the most significant byte, and
            // reverse=false takes it as the least.
            if (reverse)
            {
                val = ((ulong)array[index] << 56) |
                    ((ulong)array[index + 1] << 48) |
                    ((ulong)array[index + 2] << 40) |
                    ((ulong)array[index + 3] << 32) |
                    ((ulong)array[index + 4] << 24) |
                    ((ulong)array[index + 5] << 16) |
                    ((ulong)array[index + 6] << 8) |
                    array[index + 7];
            } else 
            {
                val = ((ulong)array[index + 7] << 56) |
                    ((ulong)array[index + 6] << 48) |
                    ((ulong)array[index + 5] << 40) |
                    ((ulong)array[index + 4] << 32) |
                    ((ulong)array[index + 3] << 24) |
                    ((ulong)array[index + 2] << 16) |
                    ((ulong)array[index + 1] << 8) |
                    array[index];
            }
            return val;
        }
        public static ulong ToUInt64LittleEndian(byte[] array, int index)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("Input array is null");
            }
            if (array.Length < index + sizeof(ulong))
            {
                throw new System.ArgumentException("Array is too short");
            }

            // The low 16-bit word comes first and each word keeps its high byte first, the same as
            // MidLittleEndian in Translator. Bytes 01 02 03 04 05 06 07 08 give
            // 0x0708050603040102.
            return ((ulong)0x00 |
                    ((ulong)array[index + 6] << 56) |
                    ((ulong)array[index + 7] << 48) |
                    ((ulong)array[index + 4] << 40) |
                    ((ulong)array[index + 5] << 32) |
                    ((ulong)array[index + 2] << 24) |
                    ((ulong)array[index + 3] << 16) |
                    ((ulong)array[index] << 8) |
                    (ulong)array[index + 1]);
        }
        public static int ToInt32(byte[] array, int index, bool reverse = false)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("Input array is null");
            }
            if (array.Length < index + sizeof(uint))
            {
                throw new System.ArgumentException("Array is too short");
            }

            int val = 0;
            // reverse=true reads big-endian and reverse=false reads little-endian. The shifts are
            // on int, so a high byte of 0x80 or more gives a negative result, and Convert.ToInt32
            // returns that int unchanged.
            if (reverse)
            {
                val = System.Convert.ToInt32((array[index] << 24) |
                        (array[index + 1] << 16) |
                        (array[index + 2] << 8) |
                        array[index + 3]);
            }
            else 
            {
                val = System.Convert.ToInt32((array[index + 3] << 24) |
                    (array[index + 2] << 16) |
                    (array[index + 1] << 8) |
                    array[index]);
            }
            return val;
        }

        /// <summary>
        /// false gives 0 for any bitIndex, and true gives 1 &lt;&lt; bitIndex, for example 8 for
        /// bitIndex 3. From bitIndex 16 upward the shifted int falls outside the ushort range and
        /// Convert.ToUInt16 throws OverflowException.
        /// </summary>
        public static ushort BoolToUInt16(bool value, int bitIndex)
        {
            return System.Convert.ToUInt16((value ? 1 : 0) << (int)bitIndex);
        }

        public static uint ToUInt32LittleMidEdian(byte[] buffer, int offset)
        {
            byte[] tmp = new byte[sizeof(int)];
            // With i = 2 and then 1, tmpIndex is 3 and then 1, so each pair is swapped and tmp
            // becomes b1 b0 b3 b2. On a little-endian host, buffer bytes 12 34 56 78 decode as
            // 0x56781234.
            for (int i = 2; i > 0; i--)
            {
                int tmpIndex = i * 2 - 1;
                tmp[tmpIndex] = buffer[offset + tmpIndex - 1];
                tmp[tmpIndex - 1] = buffer[offset + tmpIndex];
            }

            return BitConverter.ToUInt32(tmp, 0);
        }

        public static int ToInt32LittleMidEdian(byte[] buffer, int offset)
        {
            byte[] tmp = new byte[sizeof(int)];
            for (int i = 2; i > 0; i--)
            {
                int tmpIndex = i * 2 - 1;
                tmp[tmpIndex] = buffer[offset + tmpIndex - 1];
                tmp[tmpIndex - 1] = buffer[offset + tmpIndex];
            }

            return BitConverter.ToInt32(tmp, 0);
        }

        public static long ToInt64LittleMidEdian(byte[] buffer, int offset)
        {
            byte[] tmp = new byte[sizeof(long)];

            // i runs from 4 down to 1 and swaps each of the four byte pairs, so tmp becomes b1 b0
            // b3 b2 b5 b4 b7 b6 before BitConverter decodes it in host order.
            for (int i = 4; i > 0; i--)
            {
                int tmpIndex = i * 2 - 1;
                tmp[tmpIndex] = buffer[offset + tmpIndex - 1];
                tmp[tmpIndex - 1] = buffer[offset + tmpIndex];
            }

            return BitConverter.ToInt64(tmp, 0);
        }
    }
}
