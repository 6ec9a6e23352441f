/*
 * Checks that the target is a non-null, connected ATS3ViewModel and throws ArgumentException
 * otherwise. It then runs the ATS3 MLG round-trip test on that same target and returns its result.
 */
using IxvoNix.ViewModels.Base;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ATS3
{
    public class ATS3FullTest : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            if (target == null) throw new System.ArgumentException("Test target is null");
            if (!(target is ATS3ViewModel)) throw new System.ArgumentException("Test target is not of type ATS3");
            if (target.ConfObj.Connection == null) throw new System.ArgumentException("Test target is not connected");

            return await (new ATS3MlgTestStrategy().RunTestAsync(target));
           
        }
    }
}
