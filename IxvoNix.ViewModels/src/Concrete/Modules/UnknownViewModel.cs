/*
 * Wraps a configuration object in a module view model that adds nothing to the base behaviour.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules
{
    public class UnknownViewModel : ModuleBaseViewModel
    {
        public UnknownViewModel(ConfigurationObject representedObj) : base(representedObj) { }
    }
}
