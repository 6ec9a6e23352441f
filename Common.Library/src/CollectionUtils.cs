using System.Collections.Generic;
using System.Linq;

namespace Common.Library
{
    /// <summary>
    /// Array joins, range comparisons and padding for frame buffers.
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// One array holding the given arrays one after another.
        /// </summary>
        public static T[] ConcatArrays<T>(params T[][] arrays)
        {
            return arrays.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// True when both arrays hold equal elements at every index from start to start + length;
        /// false when either array ends before that range does.
        /// </summary>
        public static bool SeqenceCompare<T>(T[] first, T[] second, int start, int length)
        {
            if (first.Length < start + length || second.Length < start + length)
            {
                return false;
            }

            var comparer = EqualityComparer<T>.Default;

            for (int i = start; i < start + length; i++)
            {
                if (!comparer.Equals(first[i], second[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Pads the list with 0xFF until its length is a multiple of divisor, the way sectors are
        /// padded to whole 16-byte records; a list already of such a length is left alone.
        /// </summary>
        public static void MakeDividableBy(this List<byte> list, byte divisor)
        {
            while (list.Count % divisor != 0)
            {
                list.Add(0xFF);
            }
        }
    }
}
