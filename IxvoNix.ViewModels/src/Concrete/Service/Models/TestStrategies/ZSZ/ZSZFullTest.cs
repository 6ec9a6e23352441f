/*
 * Runs the complete ZSZ device test. The ZSZ module's own write-and-read-back test runs first,
 * then the strategy that TestStrategiesBank finds for each child module, in child order. The
 * returned flag is true only if every part passed.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules;
using System;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ZSZ
{
    public class ZSZFullTest : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            if (target == null)
            {
                throw new ArgumentException("Test target is null");
            }

            if (!(target is ZSZViewModel))
            {
                throw new ArgumentException("Test target is not of type ZSZ");
            }

            // A connection is required up front because every part of the test writes to and
            // fetches from the device.
            if (target.ConfObj.Connection == null)
            {
                throw new ArgumentException("Test target is not connected");
            }

            var result = true;

            result = await new ZSZMlgTestStrategy().RunTestAsync(target);

            foreach (var child in target.Children)
            {
                // A child with no registered strategy throws and abandons the remaining children.
                // Children run one at a time, each awaited before the next starts.
                var childTestStrategy = TestStrategiesBank.Get(child.ConfObj);
                if (childTestStrategy == null)
                    throw new ArgumentException("Unexpected module in SC16");

                result &= await childTestStrategy.RunTestAsync(child);
            }

            return result;
        }
    }
}
