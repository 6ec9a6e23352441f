/*
 * Wraps a single value of any type in an observable object, so it can be bound and change-notified
 * through SetProperty. NamedBinding adds a name label.
 */
using System;

namespace IxvoNix.Core
{
    [Serializable]
    public class NamedBinding<T> : ObservableModel
    {
        private T prop;

        public string Name { get; set; }

        public T Prop
        {
            get { return prop; }
            set
            {
                SetProperty(ref prop, value);
            }
        }

        public NamedBinding(string name, T value = default(T))
        {
            this.Name = name;
            // Assigns the field directly, so construction raises no change notification.
            // PrimitiveTypeBindingHelper differs: its constructor goes through the Prop setter.
            this.prop = value;
        }

        public override string ToString()
        {
            return $"value: {this.prop}";
        }
    }

    [Serializable]
    public class PrimitiveTypeBindingHelper<T> : ObservableModel
    {
        private T prop;

        public T Prop
        {
            get { return prop; }
            set
            {
                SetProperty(ref prop, value);
            }
        }

        public PrimitiveTypeBindingHelper()
        {
        }

        public PrimitiveTypeBindingHelper(T value)
        {
            Prop = value;
        }

        public override string ToString()
        {
            // Example: an int holding 5 prints { Int32 : 5 }.
            return $"{{ {typeof(T).Name} : {Prop} }}";
        }
    }
}
