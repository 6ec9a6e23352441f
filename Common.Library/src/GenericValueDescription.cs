using System.ComponentModel;

namespace Common.Library
{
    /// <summary>
    /// An editable value of any type paired with display text, for binding in lists; Value
    /// reports its changes so a two-way binding stays current.
    /// </summary>
    public class GenericValueDescription<T> : INotifyPropertyChanged
    {
        private T _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public string Description { get; set; }
    }
}
