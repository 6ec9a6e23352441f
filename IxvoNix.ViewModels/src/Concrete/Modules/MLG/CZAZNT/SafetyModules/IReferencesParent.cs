/*
 * Exposes the parent module view model that an object refers to.
 */
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules
{
    public interface IReferencesParent
    {
        ModuleBaseViewModel Parent { get; }
    }
}
