/*
 * Rule that evaluates a module's info at a given position to true or false.
 */
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Hardware
{
    public interface IHardwareRule
    {
        bool Evaluate(ModuleInfo item, int pos);
    }
}
