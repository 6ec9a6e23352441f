using System;
using System.Collections.Generic;

namespace Common.Library
{
    /// <summary>
    /// Loops that hand an action more than the element: its index, or the element at the same
    /// position of a second sequence.
    /// </summary>
    public static class ForEach
    {
        /// <summary>
        /// Calls action with each element and its index, counted from 0.
        /// </summary>
        public static void Indexed<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            int index = 0;

            foreach (T item in source)
            {
                action(item, index++);
            }
        }

        /// <summary>
        /// Calls action with the elements of both sequences pairwise, stopping at the end of the
        /// shorter one.
        /// </summary>
        public static void Double<T1, T2>(this IEnumerable<T1> first, IEnumerable<T2> second, Action<T1, T2> action)
        {
            using (IEnumerator<T1> firstEnumerator = first.GetEnumerator())
            using (IEnumerator<T2> secondEnumerator = second.GetEnumerator())
            {
                while (firstEnumerator.MoveNext() && secondEnumerator.MoveNext())
                {
                    action(firstEnumerator.Current, secondEnumerator.Current);
                }
            }
        }
    }
}
