/*
 * Tests a whole SC64 unit after checking that the target is non-null, is an SC64ViewModel and has
 * a connection. It runs the communication unit strategy on the target itself, then the strategy
 * that TestStrategiesBank returns for each child module, and ANDs all the results.
 */
using System;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64
{
    public class SC64FullTest : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            if (target == null)
            {
                throw new ArgumentException("Test target is null");
            }
            if (!(target is SC64ViewModel MlgTarget))
            {
                throw new ArgumentException("Test target is not of type SC16");
            }
            if (target.ConfObj.Connection == null)
            {
                throw new ArgumentException("Test target is not connected");
            }
            bool result = true;

            //TEST COMMUNICATION UNIT
            result &= await new SC64MlgTestStrategy().RunTestAsync(target);

            //TEST SUBMODULES
            foreach (ModuleBaseViewModel subModule in target.Children)
            {
                // Because &= with await always evaluates the right side, every child is still
                // tested after an earlier failure; a child with no registered strategy throws and
                // stops the remaining tests.
                result &= await (TestStrategiesBank.Get(subModule.ConfObj) ?? throw new ArgumentException("Unexpected module in SC64"))
                    .RunTestAsync(subModule);
            }
            return result;
        }
    }
}
