using System.Windows;
using System.Windows.Media;

namespace Common.Library
{
    /// <summary>
    /// Walks the visual tree up or down to the nearest element of a given type. It lives in the
    /// Common.Library namespace, which every view that calls it imports, but in this assembly,
    /// because Common.Library itself has no WPF.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// The search starts at the parent, so the element passed in is never returned itself. It
        /// returns null at the root or for a null element.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            if (child == null)
            {
                return null;
            }

            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is T parent)
            {
                return parent;
            }

            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Depth first: the first descendant of type T, children before grandchildren of the next
        /// child. The element passed in is never returned itself; null when none is found.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    return found;
                }

                T result = FindChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
