/*
 * Picks a track's data template by the module that owns the track's parent view model. As in the
 * other track selector, service users with the full-view setting always get the default.
 * Otherwise, one group of module types gets the logic-points layout, SC64 and SC16 get
 * signalization, and any other module gets the default.
 */
using static IxvoNix.Core.Settings;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.MPW;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    /// <summary>
    /// Picks the track layout for SOLVATIX modules by the type of the owning module.
    /// </summary>
    public class SOLVATIXTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SignalizationTemplate { get; set; }
        public DataTemplate LogicPointsTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var elementToCheck = item as TrackViewModel;
            if (elementToCheck != null)
            {
                // The cast requires ParentViewModel to be a ModuleBaseViewModel, or it throws.
                var tmp = ((ModuleBaseViewModel)elementToCheck.ParentViewModel).Parent;
                // The service full-view override is checked before any module-type test, so it
                // wins even for logic-point and signalization modules.
                if (Properties.ShowFullView && Core.AccessControl.Check(Core.ACCESS_LEVEL.SERVICE))
                    return DefaultTemplate;
                // Logic-point layout covers ATS9, ASD2, ATS3, ARNT and MPW owners.
                if (tmp is ATS9ViewModel || tmp is ASD2ViewModel || tmp is ATS3ViewModel || tmp is ARNTViewModel || tmp is MPW_MLGViewModel)
                {
                    return LogicPointsTemplate;
                }
                else if (tmp is SC64ViewModel || tmp is SC16ViewModel)
                {
                    return SignalizationTemplate;
                }
                else
                {
                    return DefaultTemplate;
                }
            }
            else
            {
                // Returning null for items that are not tracks leaves WPF to use its normal
                // template lookup.
                return null;
            }
        }
    }
}
