/*
 * Reads a signed 16-bit integer with BitConverter, so byte order is the machine's. The
 * one-argument form takes an array of at most two bytes, and fewer makes BitConverter throw. The
 * indexed form reads bytes index and index + 1, so index 4 needs a length of at least 6.
 */
using System;

namespace IxvoNix.Belroto.Utils
{
    public static class ByteArrayExtension
    {
        public static Int16 GetInt16(this byte[] array)
        {
            if (array == null) throw new NullReferenceException("Reference to array");
            if (array.Length > 2) throw new ArgumentException("Array cannot be longer than 2");
            return BitConverter.ToInt16(array, 0);
        }

        public static Int16 GetInt16(this byte[] array, int index)
        {
            if (array == null) throw new NullReferenceException("Reference to array");
            if (index + 2 > array.Length) throw new ArgumentException("Array too short");
            return BitConverter.ToInt16(new byte[] { array[index], array[index + 1]}, 0);
        }
    }
}
