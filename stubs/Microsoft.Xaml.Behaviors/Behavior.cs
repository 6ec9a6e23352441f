// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): Behavior and Behavior<T>, attachable to one element.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Code attached to one element: Attach sets AssociatedObject and calls OnAttached, Detach calls
    /// OnDetaching and clears it.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private readonly Type _associatedType;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
            {
                return;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }

            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"The behavior attaches only to {_associatedType.Name}.");
            }

            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>
    /// A behavior for elements of type T; AssociatedObject is typed.
    /// </summary>
    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
