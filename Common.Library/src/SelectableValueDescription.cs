using System.ComponentModel;

namespace Common.Library
{
    /// <summary>
    /// A ValueDescription that a menu can mark as the chosen entry; IsSelected reports its
    /// changes so the view can restyle the entry.
    /// </summary>
    public class SelectableValueDescription : ValueDescription, INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectableValueDescription(ValueDescription valueDescription)
        {
            Value = valueDescription.Value;
            Description = valueDescription.Description;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
