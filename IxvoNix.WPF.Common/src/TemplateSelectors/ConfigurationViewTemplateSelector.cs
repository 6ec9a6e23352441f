/*
 * Selects no template: SelectTemplate returns null for every item, while the class exposes a
 * resource dictionary and a concurrent map from module view models to user controls as settable
 * properties.
 */
using IxvoNix.ViewModels.Base;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common.TemplateSelectors
{
    public class ConfigurationViewTemplateSelector : DataTemplateSelector
    {
        public ResourceDictionary Templates { get; set; }

        public ConcurrentDictionary<ModuleBaseViewModel, UserControl> LoadedModuleViews { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return default;
        }
    }
}
