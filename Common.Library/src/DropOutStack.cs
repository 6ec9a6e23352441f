namespace Common.Library
{
    /// <summary>
    /// A stack of limited capacity: pushing onto a full stack drops the oldest item, so the most
    /// recent capacity items are kept, as an undo history needs.
    /// </summary>
    public class DropOutStack<T>
    {
        private readonly T[] _items;
        private int _top;
        private int _count;

        public DropOutStack(int capacity)
        {
            _items = new T[capacity];
        }

        public void Push(T item)
        {
            _items[_top] = item;
            _top = (_top + 1) % _items.Length;

            if (_count < _items.Length)
            {
                _count++;
            }
        }

        /// <summary>
        /// Removes and returns the newest item; default (null for classes) when the stack is empty.
        /// </summary>
        public T Pop()
        {
            if (_count == 0)
            {
                return default;
            }

            _top = (_top - 1 + _items.Length) % _items.Length;
            _count--;

            T item = _items[_top];
            _items[_top] = default;
            return item;
        }

        public void Clear()
        {
            System.Array.Clear(_items, 0, _items.Length);
            _top = 0;
            _count = 0;
        }
    }
}
