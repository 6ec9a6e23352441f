using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: properties set through SetProperty notify the view, and parts
    /// such as the buffer, event and logic-point observers are kept as components. It stands in
    /// the Logic assembly so that the editors here and the view models above share it.
    /// </summary>
    public class ViewModelBase : ObservableModel
    {
        private readonly List<object> _components = new List<object>();

        public void AddComponent<T>(T component)
        {
            _components.Add(component);
        }

        /// <summary>
        /// The first component of type T, or null.
        /// </summary>
        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }
    }
}
