/*
 * Reads and writes fixed-size integers and floats at an offset in any IList<byte>, placing the
 * bytes by an Endianness value that defaults to BigEndian. Every public method, directly or
 * through the overload it forwards to, first calls VerifyArgumentsValidity, which rejects a null
 * list or one too short for the value. A switch then maps each byte position to a shift. Each
 * Insert case writes the same positions the matching To case reads, so a value written and read
 * back with one Endianness comes out unchanged. Floats go through a big-endian scratch array and
 * BitConverter. The data-first Insert overloads forward to the value-first ones.
 */
using System;
using System.Collections.Generic;

namespace Common.Library
{
    public static class Translator
    {
        /// <summary>
        /// Two-byte values handle only LittleEndian and BigEndian, so the mid orders fall to
        /// default and throw ArgumentException. For bytes 12 34 at index, BigEndian gives 0x1234
        /// and LittleEndian gives 0x3412.
        /// </summary>
        public static ushort ToUInt16(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 2);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    // The shifted byte is computed as an int and never exceeds 0xFF00, so
                    // narrowing to ushort keeps it exactly before the low byte is ORed in.
                    return ((ushort)((ushort)(data[index + 1] << 8) | data[index]));
                case Endianness.BigEndian:
                    return ((ushort)((ushort)(data[index] << 8) | data[index + 1]));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        public static short ToInt16(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 2);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    return ((short)((short)(data[index + 1] << 8) | data[index]));
                case Endianness.BigEndian:
                    // The high byte is narrowed to short before the OR, so its top bit becomes the
                    // sign. For BigEndian bytes FF FE, (short)0xFF00 is -256, and ORing in 0xFE
                    // gives -2.
                    return ((short)((short)(data[index] << 8) | data[index + 1]));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// For the value 0x12345678, the layouts expect these bytes from index. BigEndian expects
        /// 12 34 56 78 and LittleEndian expects 78 56 34 12. MidBigEndian expects 34 12 78 56: each
        /// 16-bit word is byte-swapped and the high word comes first. MidLittleEndian expects 56 78
        /// 12 34: the low word comes first and each word keeps its high byte first.
        /// </summary>
        public static uint ToUInt32(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 4);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    return ((uint)((uint)(data[index + 3]) << 24 | (uint)(data[index + 2]) << 16 | (uint)(data[index + 1]) << 8 | data[index]));
                case Endianness.BigEndian:
                    return ((uint)((uint)(data[index]) << 24 | (uint)(data[index + 1]) << 16 | (uint)(data[index + 2]) << 8 | data[index + 3]));
                case Endianness.MidBigEndian:
                    return ((uint)((uint)(data[index + 1]) << 24 | (uint)(data[index]) << 16 | (uint)(data[index + 3]) << 8 | data[index + 2]));
                case Endianness.MidLittleEndian:
                    return ((uint)((uint)(data[index + 2]) << 24 | (uint)(data[index + 3]) << 16 | (uint)(data[index]) << 8 | data[index + 1]));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// The bytes are shifted as int, so a top byte of 0x80 or more lands in the sign bit.
        /// BigEndian FF FF FF FE gives -2, and any value round-trips through InsertInt32 with the
        /// same layout.
        /// </summary>
        public static int ToInt32(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 4);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    return ((int)(data[index + 3] << 24 | data[index + 2] << 16 | data[index + 1] << 8 | data[index]));
                case Endianness.BigEndian:
                    return ((int)(data[index] << 24 | data[index + 1] << 16 | data[index + 2] << 8 | data[index + 3]));
                case Endianness.MidBigEndian:
                    return ((int)(data[index + 1] << 24 | data[index] << 16 | data[index + 3] << 8 | data[index + 2]));
                case Endianness.MidLittleEndian:
                    return ((int)(data[index + 2] << 24 | data[index + 3] << 16 | data[index] << 8 | data[index + 1]));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// Uses the four layouts of ToUInt32 widened to eight bytes. Each byte is cast to ulong
        /// before shifting because C# masks an int shift count to five bits, so an uncast byte
        /// &lt;&lt; 56 would act as &lt;&lt; 24.
        /// </summary>
        public static ulong ToUInt64(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 8);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    return ((ulong)((ulong)data[index + 7] << 56 | (ulong)data[index + 6] << 48 | (ulong)data[index + 5] << 40 | (ulong)data[index + 4] << 32
                        | (ulong)data[index + 3] << 24 | (ulong)data[index + 2] << 16 | (ulong)data[index + 1] << 8 | data[index]));
                case Endianness.BigEndian:
                    return ((ulong)((ulong)data[index] << 56 | (ulong)data[index + 1] << 48 | (ulong)data[index + 2] << 40 | (ulong)data[index + 3] << 32
                            | (ulong)data[index + 4] << 24 | (ulong)data[index + 5] << 16 | (ulong)data[index + 6] << 8 | data[index + 7]));
                case Endianness.MidBigEndian:
                    // The four 16-bit words stay high first, each with its bytes swapped. Bytes 02
                    // 01 04 03 06 05 08 07 give 0x0102030405060708.
                    return ((ulong)((ulong)data[index + 1] << 56 | (ulong)data[index] << 48 | (ulong)data[index + 3] << 40 | (ulong)data[index + 2] << 32
                        | (ulong)data[index + 5] << 24 | (ulong)data[index + 4] << 16 | (ulong)data[index + 7] << 8 | data[index + 6]));
                case Endianness.MidLittleEndian:
                    return ((ulong)((ulong)data[index + 6] << 56 | (ulong)data[index + 7] << 48 | (ulong)data[index + 4] << 40 | (ulong)data[index + 5] << 32
                        | (ulong)data[index + 2] << 24 | (ulong)data[index + 3] << 16 | (ulong)data[index] << 8 | data[index + 1]));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// Casting to long before each shift carries the most significant byte into the sign
        /// position, so eight 0xFF bytes give -1 in every layout.
        /// </summary>
        public static long ToInt64(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 8);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    return ((long)((long)data[index + 7] << 56 | (long)data[index + 6] << 48 | (long)data[index + 5] << 40 | (long)data[index + 4] << 32
                        | (long)data[index + 3] << 24 | (long)data[index + 2] << 16 | (long)data[index + 1] << 8 | data[index]));
                case Endianness.BigEndian:
                    return ((long)((long)data[index] << 56 | (long)data[index + 1] << 48 | (long)data[index + 2] << 40 | (long)data[index + 3] << 32
                            | (long)data[index + 4] << 24 | (long)data[index + 5] << 16 | (long)data[index + 6] << 8 | data[index + 7]));
                case Endianness.MidBigEndian:
                    return ((long)((long)data[index + 1] << 56 | (long)data[index] << 48 | (long)data[index + 3] << 40 | (long)data[index + 2] << 32
                        | (long)data[index + 5] << 24 | (long)data[index + 4] << 16 | (long)data[index + 7] << 8 | data[index + 6]));
                case Endianness.MidLittleEndian:
                    return ((long)((long)data[index + 6] << 56 | (long)data[index + 7] << 48 | (long)data[index + 4] << 40 | (long)data[index + 5] << 32
                        | (long)data[index + 2] << 24 | (long)data[index + 3] << 16 | (long)data[index] << 8 | data[index + 1]));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// The bytes are rearranged into big-endian order before ToSingleFromBigEndian, which
        /// converts them in the byte order of the host.
        /// </summary>
        public static float ToFloat(this IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 4);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    // A fresh four-byte array is built in each case because ToSingleFromBigEndian
                    // reverses its argument in place on little-endian hosts. The reversal
                    // therefore never touches data.
                    return (ToSingleFromBigEndian(new byte[] { data[index + 3], data[index + 2], data[index + 1], data[index] }));
                case Endianness.BigEndian:
                    return (ToSingleFromBigEndian(new byte[] { data[index], data[index + 1], data[index + 2], data[index + 3] }));
                case Endianness.MidBigEndian:
                    // The pairs are swapped back here: stored bytes 34 12 78 56 become 12 34 56 78
                    // before conversion.
                    return (ToSingleFromBigEndian(new byte[] { data[index + 1], data[index], data[index + 3], data[index + 2] }));
                case Endianness.MidLittleEndian:
                    return (ToSingleFromBigEndian(new byte[] { data[index + 2], data[index + 3], data[index], data[index + 1] }));
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// The Insert methods assign through the indexer over existing elements and add nothing, so
        /// the list length is unchanged. value &gt;&gt; 8 &amp; 0xFF takes the high byte because
        /// &gt;&gt; binds tighter than &amp;, so 0x1234 in BigEndian writes 12 and then 34.
        /// </summary>
        public static void InsertUInt16(this ushort value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 2);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 1] = (byte)(value >> 8 & 0xFF);
                    data[index] = (byte)(value & 0xFF);
                    break;
                case Endianness.BigEndian:
                    data[index] = (byte)(value >> 8 & 0xFF);
                    data[index + 1] = (byte)(value & 0xFF);
                    break;
                // The mid orders reach this point before any byte is assigned, so data is left
                // untouched when the exception is thrown.
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// value is promoted to int and &gt;&gt; copies the sign bit, and &amp; 0xFF then keeps
        /// only one byte. For -2 in BigEndian this writes FF FE, which ToInt16 reads back as -2.
        /// </summary>
        public static void InsertInt16(this short value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 2);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 1] = (byte)(value >> 8 & 0xFF);
                    data[index] = (byte)(value & 0xFF);
                    break;
                case Endianness.BigEndian:
                    data[index] = (byte)(value >> 8 & 0xFF);
                    data[index + 1] = (byte)(value & 0xFF);
                    break;
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// Each case writes exactly the positions its ToUInt32 case reads, so 0x12345678 with
        /// MidBigEndian writes 34 12 78 56. A change to one side must be mirrored on the other to
        /// keep round trips intact.
        /// </summary>
        public static void InsertUInt32(this uint value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 4);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 3] = (byte)(value >> 24 & 0xFF);
                    data[index + 2] = (byte)(value >> 16 & 0xFF);
                    data[index + 1] = (byte)(value >> 8 & 0xFF);
                    data[index] = (byte)(value & 0xFF);
                    break;
                case Endianness.BigEndian:
                    data[index] = (byte)(value >> 24 & 0xFF);
                    data[index + 1] = (byte)(value >> 16 & 0xFF);
                    data[index + 2] = (byte)(value >> 8 & 0xFF);
                    data[index + 3] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidBigEndian:
                    data[index + 1] = (byte)(value >> 24 & 0xFF);
                    data[index] = (byte)(value >> 16 & 0xFF);
                    data[index + 3] = (byte)(value >> 8 & 0xFF);
                    data[index + 2] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidLittleEndian:
                    data[index + 2] = (byte)(value >> 24 & 0xFF);
                    data[index + 3] = (byte)(value >> 16 & 0xFF);
                    data[index] = (byte)(value >> 8 & 0xFF);
                    data[index + 1] = (byte)(value & 0xFF);
                    break;
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// The arithmetic shift of a negative int only fills bits that &amp; 0xFF discards, so -1
        /// writes four FF bytes in every layout.
        /// </summary>
        public static void InsertInt32(this int value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 4);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 3] = (byte)(value >> 24 & 0xFF);
                    data[index + 2] = (byte)(value >> 16 & 0xFF);
                    data[index + 1] = (byte)(value >> 8 & 0xFF);
                    data[index] = (byte)(value & 0xFF);
                    break;
                case Endianness.BigEndian:
                    data[index] = (byte)(value >> 24 & 0xFF);
                    data[index + 1] = (byte)(value >> 16 & 0xFF);
                    data[index + 2] = (byte)(value >> 8 & 0xFF);
                    data[index + 3] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidBigEndian:
                    data[index + 1] = (byte)(value >> 24 & 0xFF);
                    data[index] = (byte)(value >> 16 & 0xFF);
                    data[index + 3] = (byte)(value >> 8 & 0xFF);
                    data[index + 2] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidLittleEndian:
                    data[index + 2] = (byte)(value >> 24 & 0xFF);
                    data[index + 3] = (byte)(value >> 16 & 0xFF);
                    data[index] = (byte)(value >> 8 & 0xFF);
                    data[index + 1] = (byte)(value & 0xFF);
                    break;
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// With MidLittleEndian, 0x0102030405060708 writes 07 08 05 06 03 04 01 02: the lowest
        /// 16-bit word goes first and each word keeps its high byte first, mirroring ToUInt64.
        /// </summary>
        public static void InsertUInt64(this ulong value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 8);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 7] = (byte)(value >> 56 & 0xFF);
                    data[index + 6] = (byte)(value >> 48 & 0xFF);
                    data[index + 5] = (byte)(value >> 40 & 0xFF);
                    data[index + 4] = (byte)(value >> 32 & 0xFF);
                    data[index + 3] = (byte)(value >> 24 & 0xFF);
                    data[index + 2] = (byte)(value >> 16 & 0xFF);
                    data[index + 1] = (byte)(value >> 8 & 0xFF);
                    data[index] = (byte)(value & 0xFF);
                    break;
                case Endianness.BigEndian:
                    data[index] = (byte)(value >> 56 & 0xFF);
                    data[index + 1] = (byte)(value >> 48 & 0xFF);
                    data[index + 2] = (byte)(value >> 40 & 0xFF);
                    data[index + 3] = (byte)(value >> 32 & 0xFF);
                    data[index + 4] = (byte)(value >> 24 & 0xFF);
                    data[index + 5] = (byte)(value >> 16 & 0xFF);
                    data[index + 6] = (byte)(value >> 8 & 0xFF);
                    data[index + 7] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidBigEndian:
                    data[index + 1] = (byte)(value >> 56 & 0xFF);
                    data[index] = (byte)(value >> 48 & 0xFF);
                    data[index + 3] = (byte)(value >> 40 & 0xFF);
                    data[index + 2] = (byte)(value >> 32 & 0xFF);
                    data[index + 5] = (byte)(value >> 24 & 0xFF);
                    data[index + 4] = (byte)(value >> 16 & 0xFF);
                    data[index + 7] = (byte)(value >> 8 & 0xFF);
                    data[index + 6] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidLittleEndian:
                    data[index + 6] = (byte)(value >> 56 & 0xFF);
                    data[index + 7] = (byte)(value >> 48 & 0xFF);
                    data[index + 4] = (byte)(value >> 40 & 0xFF);
                    data[index + 5] = (byte)(value >> 32 & 0xFF);
                    data[index + 2] = (byte)(value >> 24 & 0xFF);
                    data[index + 3] = (byte)(value >> 16 & 0xFF);
                    data[index] = (byte)(value >> 8 & 0xFF);
                    data[index + 1] = (byte)(value & 0xFF);
                    break;
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// value is a long, so every shift acts on all 64 bits and the sign is carried through.
        /// long.MinValue writes 80 followed by seven 00 bytes in BigEndian.
        /// </summary>
        public static void InsertInt64(this long value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 8);
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 7] = (byte)(value >> 56 & 0xFF);
                    data[index + 6] = (byte)(value >> 48 & 0xFF);
                    data[index + 5] = (byte)(value >> 40 & 0xFF);
                    data[index + 4] = (byte)(value >> 32 & 0xFF);
                    data[index + 3] = (byte)(value >> 24 & 0xFF);
                    data[index + 2] = (byte)(value >> 16 & 0xFF);
                    data[index + 1] = (byte)(value >> 8 & 0xFF);
                    data[index] = (byte)(value & 0xFF);
                    break;
                case Endianness.BigEndian:
                    data[index] = (byte)(value >> 56 & 0xFF);
                    data[index + 1] = (byte)(value >> 48 & 0xFF);
                    data[index + 2] = (byte)(value >> 40 & 0xFF);
                    data[index + 3] = (byte)(value >> 32 & 0xFF);
                    data[index + 4] = (byte)(value >> 24 & 0xFF);
                    data[index + 5] = (byte)(value >> 16 & 0xFF);
                    data[index + 6] = (byte)(value >> 8 & 0xFF);
                    data[index + 7] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidBigEndian:
                    data[index + 1] = (byte)(value >> 56 & 0xFF);
                    data[index] = (byte)(value >> 48 & 0xFF);
                    data[index + 3] = (byte)(value >> 40 & 0xFF);
                    data[index + 2] = (byte)(value >> 32 & 0xFF);
                    data[index + 5] = (byte)(value >> 24 & 0xFF);
                    data[index + 4] = (byte)(value >> 16 & 0xFF);
                    data[index + 7] = (byte)(value >> 8 & 0xFF);
                    data[index + 6] = (byte)(value & 0xFF);
                    break;
                case Endianness.MidLittleEndian:
                    data[index + 6] = (byte)(value >> 56 & 0xFF);
                    data[index + 7] = (byte)(value >> 48 & 0xFF);
                    data[index + 4] = (byte)(value >> 40 & 0xFF);
                    data[index + 5] = (byte)(value >> 32 & 0xFF);
                    data[index + 2] = (byte)(value >> 24 & 0xFF);
                    data[index + 3] = (byte)(value >> 16 & 0xFF);
                    data[index] = (byte)(value >> 8 & 0xFF);
                    data[index + 1] = (byte)(value & 0xFF);
                    break;
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// tempVal is put into big-endian order, and the cases place it with tempVal[0] as the most
        /// significant byte. This matches the ToFloat convention, so the two round-trip.
        /// </summary>
        public static void InsertFloat(this float value, IList<byte> data, int index, Endianness endianness = Endianness.BigEndian)
        {
            VerifyArgumentsValidity(data, index, 4);
            // BitConverter.GetBytes returns bytes in host order. Reversing them only on
            // little-endian hosts lets the layout cases below behave the same on any host.
            var tempVal = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(tempVal);
            }
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    data[index + 3] = tempVal[0];
                    data[index + 2] = tempVal[1];
                    data[index + 1] = tempVal[2];
                    data[index] = tempVal[3];
                    break;
                case Endianness.BigEndian:
                    data[index] = tempVal[0];
                    data[index + 1] = tempVal[1];
                    data[index + 2] = tempVal[2];
                    data[index + 3] = tempVal[3];
                    break;
                case Endianness.MidBigEndian:
                    data[index + 1] = tempVal[0];
                    data[index] = tempVal[1];
                    data[index + 3] = tempVal[2];
                    data[index + 2] = tempVal[3];
                    break;
                case Endianness.MidLittleEndian:
                    data[index + 2] = tempVal[0];
                    data[index + 3] = tempVal[1];
                    data[index] = tempVal[2];
                    data[index + 1] = tempVal[3];
                    break;
                default:
                    throw new ArgumentException(String.Format("Endianness value of {0} is not supported for this method.", endianness));
            }
        }

        /// <summary>
        /// The same inserts called on the target, as in page[0].InsertUInt16(value, index).
        /// </summary>
        public static void InsertUInt16(this IList<byte> data, ushort value, int index, Endianness endianness = Endianness.BigEndian) => InsertUInt16(value, data, index, endianness);

        /// <summary>
        /// In this class only UInt16, UInt32 and Float have data-first forms. The signed and 64-bit
        /// inserts must be called on the value.
        /// </summary>
        public static void InsertUInt32(this IList<byte> data, uint value, int index, Endianness endianness = Endianness.BigEndian) => InsertUInt32(value, data, index, endianness);

        public static void InsertFloat(this IList<byte> data, float value, int index, Endianness endianness = Endianness.BigEndian) => InsertFloat(value, data, index, endianness);

        /// <summary>
        /// Takes four bytes in big-endian order and reverses the array itself on little-endian
        /// hosts, because BitConverter.ToSingle reads host order. Callers must therefore pass a
        /// scratch array whose contents they no longer need.
        /// </summary>
        private static float ToSingleFromBigEndian(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// The rule is Count &gt;= index + bytesCount. A 6-byte list accepts a 4-byte value at
        /// index 2 but rejects it at index 3.
        /// </summary>
        private static void VerifyArgumentsValidity(IList<byte> data, int index, int bytesCount)
        {
            if (data == null)
            {
                throw new ArgumentNullException("Input array is null");
            }
            if (data.Count < index + bytesCount)
            {
                throw new ArgumentException("Array is too short");
            }
        }
    }
}
