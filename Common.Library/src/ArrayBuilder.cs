using System.Collections.Generic;

namespace Common.Library
{
    /// <summary>
    /// Collects items and arrays in order, for building frames piece by piece.
    /// </summary>
    public class ArrayBuilder<T>
    {
        private readonly List<T> _items = new List<T>();

        /// <summary>
        /// Number of items appended so far.
        /// </summary>
        public int Length => _items.Count;

        public void Append(T item)
        {
            _items.Add(item);
        }

        public void Append(T[] items)
        {
            _items.AddRange(items);
        }

        /// <summary>
        /// Appends the items last to first, which turns little-endian bytes from BitConverter
        /// into the big-endian order of Modbus.
        /// </summary>
        public void AppendReverse(T[] items)
        {
            for (int i = items.Length - 1; i >= 0; i--)
            {
                _items.Add(items[i]);
            }
        }

        /// <summary>
        /// A new array of everything appended so far.
        /// </summary>
        public T[] GetArray()
        {
            return _items.ToArray();
        }
    }
}
