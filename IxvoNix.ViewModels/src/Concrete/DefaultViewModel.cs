/*
 * Adds nothing to ModuleBaseViewModel; construction only runs the base constructor.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Delegates;

namespace IxvoNix.ViewModels.Concrete
{
    public class DefaultViewModel : ModuleBaseViewModel
    {
        public DefaultViewModel() : base()
        {
        }
    }
}
