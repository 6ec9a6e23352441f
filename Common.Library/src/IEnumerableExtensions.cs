using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Library
{
    /// <summary>
    /// Sequence helpers: one-item sequences, appending, excluding one item, chunking and
    /// iterating with an action.
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// The sequences one after another.
        /// </summary>
        public static IEnumerable<T> Concat<T>(params IEnumerable<T>[] sequences)
        {
            return sequences.SelectMany(x => x);
        }

        /// <summary>
        /// A sequence holding only item. Called on a collection it wraps the collection itself.
        /// </summary>
        public static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// The sequence followed by item.
        /// </summary>
        public static IEnumerable<T> With<T>(this IEnumerable<T> source, T item)
        {
            return source.Append(item);
        }

        /// <summary>
        /// The sequence without the elements equal to item.
        /// </summary>
        public static IEnumerable<T> ExceptItem<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            return source.Where(x => !comparer.Equals(x, item));
        }

        /// <summary>
        /// Consecutive arrays of size elements; the last one may be shorter.
        /// </summary>
        public static IEnumerable<T[]> Split<T>(this IEnumerable<T> source, int size)
        {
            return source.Chunk(size);
        }

        /// <summary>
        /// Position of the first element equal to item, counted from 0, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            int index = 0;

            foreach (T element in source)
            {
                if (comparer.Equals(element, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Calls action with each element and its index, counted from 0.
        /// </summary>
        public static void ForEachIndexed<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            Common.Library.ForEach.Indexed(source, action);
        }
    }
}
