/*
 * Chooses the data template for a track by the module that owns its parent view model. Service
 * users with the full-view setting always get the default layout. Otherwise tracks under a ZSZ
 * module get the ZSZ layout, and all other tracks get the default.
 */
using static IxvoNix.Core.Settings;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class MWETemplateSelector : DataTemplateSelector
    {
        public DataTemplate ZSZTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var elementToCheck = item as TrackViewModel;
            if (elementToCheck != null)
            {
                // ParentViewModel must be a ModuleBaseViewModel, or this cast throws before any
                // template is chosen.
                var tmp = ((ModuleBaseViewModel)elementToCheck.ParentViewModel).Parent;
                // The full-view setting is honoured only at service access level, and it overrides
                // the ZSZ layout.
                if (Properties.ShowFullView && Core.AccessControl.Check(Core.ACCESS_LEVEL.SERVICE))
                    return DefaultTemplate;

                if (tmp is ZSZViewModel)
                {
                    return ZSZTemplate;
                }
                else
                {
                    return DefaultTemplate;
                }
            }
            else
            {
                // Returning null for anything that is not a track leaves WPF to use its normal
                // template lookup.
                return null;
            }
        }
    }
}
