// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): Interaction.Behaviors, the attached behavior collection.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Interaction.Behaviors: the behaviors attached to an element, created on first use.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so XAML adds to the collection GetBehaviors
        // creates instead of setting the property.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }

    /// <summary>
    /// The behaviors of one element: a behavior added is attached to it, one removed is detached.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject _owner;
        private readonly List<Behavior> _attached = new List<Behavior>();

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private BehaviorCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Compared with the attached list, so Clear (which names no old items) detaches too.
            foreach (Behavior behavior in _attached.Where(behavior => !Contains(behavior)).ToList())
            {
                behavior.Detach();
                _attached.Remove(behavior);
            }

            foreach (Behavior behavior in this.Where(behavior => !_attached.Contains(behavior)))
            {
                behavior.Attach(_owner);
                _attached.Add(behavior);
            }
        }
    }
}
