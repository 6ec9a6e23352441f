/*
 * Wraps one value so that replacing it raises a property-change notification through
 * ObservableModel; the constructor sets the value through the same setter.
 */
using IxvoNix.Core;

namespace IxvoNix.Logic.ViewModels
{
    public class Binding<T> : ObservableModel
    {
        private T content;

        public T Content { get => content; set => SetProperty(ref content, value); }

        public Binding(T item)
        {
            Content = item;
        }
    }
}
