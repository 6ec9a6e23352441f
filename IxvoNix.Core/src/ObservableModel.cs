using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxvoNix.Core
{
    /// <summary>
    /// Base of the models bound to the views: a property set through SetProperty notifies its
    /// change.
    /// </summary>
    public class ObservableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the field.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        /// <summary>
        /// SetProperty for short fields, so a literal such as 0 or 9999 needs no cast.
        /// </summary>
        protected bool SetProperty(ref short field, short value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty<short>(ref field, value, propertyName);
        }
    }
}
