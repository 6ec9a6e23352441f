/*
 * Chooses the data template for a NAD view model by the type of its owning module. ZSZ, ARNT and
 * MPW modules each get their own layout, and any other owner gets the default. Items that are not
 * NAD view models get null, which leaves WPF to use its normal template lookup. Unlike the track
 * selectors, it has no full-view override.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.MPW;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class NADTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ARNTTemplate { get; set; }
        public DataTemplate ZSZTemplate { get; set; }
        public DataTemplate MPWTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var elementToCheck = item as NADViewModel;

            if (elementToCheck != null)
            {
                // Parent is read through the ModuleBaseViewModel base type.
                var parent = (elementToCheck as ModuleBaseViewModel).Parent;
                // The checks run in order and the first type match wins, so a parent matching
                // several types gets the earliest template.
                if (parent is ZSZViewModel)
                {
                    return ZSZTemplate;
                }
                else if (parent is ARNTViewModel)
                {
                    return ARNTTemplate;
                }
                else if(parent is MPW_MLGViewModel)
                {
                    return MPWTemplate;
                }
                else
                {
                    return DefaultTemplate;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
