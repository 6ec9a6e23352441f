using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Common.Library
{
    /// <summary>
    /// An ObservableCollection that any thread may change. Changes made off the thread of the
    /// collection's synchronization context are carried out on that context (the UI thread in the
    /// program), so change notifications always arrive there and in order; the context is the one
    /// current at construction or, failing that, at the first CollectionChanged subscription.
    /// Without a context changes run on the calling thread. Data access is locked, and enumeration
    /// walks a snapshot, so readers on other threads never see a change half made.
    /// </summary>
    public class SafeObservableCollection<T> : ObservableCollection<T>, IEnumerable<T>, IEnumerable
    {
        private static readonly PropertyChangedEventArgs CountChangedArgs = new PropertyChangedEventArgs(nameof(Count));
        private static readonly PropertyChangedEventArgs IndexerChangedArgs = new PropertyChangedEventArgs("Item[]");
        private static readonly NotifyCollectionChangedEventArgs ResetArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        private readonly object _sync = new object();
        private SynchronizationContext _context;
        private int _contextThreadId;
        private bool _isSuppressed;

        public SafeObservableCollection()
        {
            CaptureContext();
        }

        public SafeObservableCollection(IEnumerable<T> items) : base(items)
        {
            CaptureContext();
        }

        /// <summary>
        /// A new collection with the array's items, so arrays can be assigned where a collection
        /// is expected.
        /// </summary>
        public static implicit operator SafeObservableCollection<T>(T[] items)
        {
            return new SafeObservableCollection<T>(items);
        }

        public static implicit operator SafeObservableCollection<T>(List<T> items)
        {
            return new SafeObservableCollection<T>(items);
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                CaptureContext();
                base.CollectionChanged += value;
            }
            remove
            {
                base.CollectionChanged -= value;
            }
        }

        /// <summary>
        /// While true no CollectionChanged is raised, for a list nobody is showing. Setting it back
        /// to false raises one Reset, so listeners read the contents afresh.
        /// </summary>
        public bool IsSuppressed
        {
            get => _isSuppressed;
            set
            {
                bool wasSuppressed = _isSuppressed;
                _isSuppressed = value;

                if (wasSuppressed && !value)
                {
                    Execute(() => OnCollectionChanged(ResetArgs));
                }
            }
        }

        /// <summary>
        /// Adds the items in order with a single Reset notification.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            T[] toAdd = items.ToArray();

            Execute(() =>
            {
                CheckReentrancy();

                lock (_sync)
                {
                    foreach (T item in toAdd)
                    {
                        Items.Add(item);
                    }
                }

                OnPropertyChanged(CountChangedArgs);
                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(ResetArgs);
            });
        }

        /// <summary>
        /// Orders the items by the key, keeping the order of equal keys, with a single Reset
        /// notification.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            Execute(() =>
            {
                CheckReentrancy();

                lock (_sync)
                {
                    T[] sorted = Items.OrderBy(keySelector).ToArray();
                    Items.Clear();

                    foreach (T item in sorted)
                    {
                        Items.Add(item);
                    }
                }

                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(ResetArgs);
            });
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }

        /// <summary>
        /// Index of the first item that matches, or -1.
        /// </summary>
        public int FindIndex(Predicate<T> match)
        {
            lock (_sync)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (match(Items[i]))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// The items from index first to index last, both included; a last index past the end
        /// stops at the end, so TakeRange(72, Count) gives everything from 72 on.
        /// </summary>
        public IEnumerable<T> TakeRange(int first, int last)
        {
            lock (_sync)
            {
                return Items.Skip(first).Take(last - first + 1).ToList();
            }
        }

        public new IEnumerator<T> GetEnumerator()
        {
            lock (_sync)
            {
                return Items.ToList().GetEnumerator();
            }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void InsertItem(int index, T item)
        {
            Execute(() =>
            {
                CheckReentrancy();

                lock (_sync)
                {
                    Items.Insert(index, item);
                }

                OnPropertyChanged(CountChangedArgs);
                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            });
        }

        protected override void RemoveItem(int index)
        {
            Execute(() =>
            {
                CheckReentrancy();
                T removed;

                lock (_sync)
                {
                    removed = Items[index];
                    Items.RemoveAt(index);
                }

                OnPropertyChanged(CountChangedArgs);
                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
            });
        }

        protected override void SetItem(int index, T item)
        {
            Execute(() =>
            {
                CheckReentrancy();
                T replaced;

                lock (_sync)
                {
                    replaced = Items[index];
                    Items[index] = item;
                }

                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, replaced, index));
            });
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            Execute(() =>
            {
                CheckReentrancy();
                T moved;

                lock (_sync)
                {
                    moved = Items[oldIndex];
                    Items.RemoveAt(oldIndex);
                    Items.Insert(newIndex, moved);
                }

                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, moved, newIndex, oldIndex));
            });
        }

        protected override void ClearItems()
        {
            Execute(() =>
            {
                CheckReentrancy();

                lock (_sync)
                {
                    Items.Clear();
                }

                OnPropertyChanged(CountChangedArgs);
                OnPropertyChanged(IndexerChangedArgs);
                OnCollectionChanged(ResetArgs);
            });
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_isSuppressed)
            {
                base.OnCollectionChanged(e);
            }
        }

        private void CaptureContext()
        {
            if (_context == null && SynchronizationContext.Current != null)
            {
                _context = SynchronizationContext.Current;
                _contextThreadId = Environment.CurrentManagedThreadId;
            }
        }

        /// <summary>
        /// Runs a change on the context's thread and waits for it, or right here when there is no
        /// context or this is its thread.
        /// </summary>
        private void Execute(Action change)
        {
            if (_context == null || Environment.CurrentManagedThreadId == _contextThreadId)
            {
                change();
            }
            else
            {
                _context.Send(_ => change(), null);
            }
        }
    }
}
