/*
 * Tests an SC16 module and then each of its child modules. After checking that the target is a
 * non-null, connected SC16ViewModel, it runs the SC64 MLG strategy on the SC16 target itself. It
 * then looks up a strategy in TestStrategiesBank for each child's configuration object and ANDs
 * the results together.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC16
{
    /// <summary>
    /// test of SC16 moduleand its child modules
    /// </summary>
    public class SC16FullTest : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            if (target == null) throw new System.ArgumentException("Test target is null");
            if (!(target is SC16ViewModel)) throw new System.ArgumentException("Test target is not of type SC16");
            if (target.ConfObj.Connection == null) throw new System.ArgumentException("Test target is not connected");

            bool result = true;
             // test SC64_MLG first
            result = await (new SC64MlgTestStrategy().RunTestAsync(target));
            foreach(ModuleBaseViewModel module in target.Children)
            {
                // A child with no registered strategy throws when it is reached, after the earlier
                // tests have already run; after a failed child, later children are still tested.
                result &= await (TestStrategiesBank.Get(module.ConfObj) ?? 
                    throw new System.ArgumentException("Unexpected module in SC16")
                ).RunTestAsync(module);
            }
          
            return result;
        }
    }
}
