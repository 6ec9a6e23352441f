using System.Collections.Generic;
using System.Linq;

namespace Common.Library
{
    /// <summary>
    /// A SafeObservableCollection for event logs that holds at most Capacity items. The newest
    /// events go on top, so an insert that overfills it drops the last (oldest) item.
    /// </summary>
    public class EventsObservableCollection<T> : SafeObservableCollection<T>
    {
        public EventsObservableCollection(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; }

        /// <summary>
        /// Puts item first.
        /// </summary>
        public void Prepend(T item)
        {
            Insert(0, item);
        }

        /// <summary>
        /// Appends item if there is room; false when the collection is full.
        /// </summary>
        public bool TryAdd(T item)
        {
            if (Count >= Capacity)
            {
                return false;
            }

            Add(item);
            return true;
        }

        /// <summary>
        /// Replaces the contents with the first Capacity of items, in their order, raising one
        /// Reset.
        /// </summary>
        public void Reinitialize(IEnumerable<T> items)
        {
            T[] kept = items.Take(Capacity).ToArray();

            Clear();
            AddRange(kept);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            if (Count > Capacity)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
