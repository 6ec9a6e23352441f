/*
 * Keeps a static table that maps a parent model type and a module model type to the test strategy
 * for that module. The static constructor fills it once with groups for SC16, ATS3 and SC64
 * devices. Entries with a null parent type are the full-device tests, matched by objects that have
 * no parent. Get returns the strategy of the first entry whose two types equal the object's and
 * its parent's exactly, or reports an error and returns null.
 */
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ZSZ;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ZSZ;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC16;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ATS3;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies
{
    public static class TestStrategiesBank
    {
        /// <summary>
        /// The list is filled only in the static constructor, and list order decides which binding
        /// wins when two share the same parent and module types.
        /// </summary>
        private static List<StrategyBinding<ITestStrategy>> _testStrategies;

        static TestStrategiesBank()
        {
            _testStrategies = new List<StrategyBinding<ITestStrategy>>();
            // One module type can map to different strategies depending on its parent.
            // SOLVATIX_Model uses the duplications test under SC16_MLG and SC64_MLG, but
            // LogicPointsSOLVATIXTestStrategy under ATS3_MLG. Each binding holds a single strategy
            // instance that every matching Get call returns, so RunTestAsync may run more than
            // once on the same instance.
            var SC16Strategies = new List<StrategyBinding<ITestStrategy>>()
            {
                new StrategyBinding<ITestStrategy>(null, typeof(Core.ConcreteModels.MLG.SC16.SC16_MLG), new SC16.SC16FullTest()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.SC16.SC16_MLG), typeof(Core.ConcreteModels.MWE.MWE_Model), new StandardModules.MWETestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.SC16.SC16_MLG), typeof(Core.ConcreteModels.SOLVATIX.SOLVATIX_Model), new StandardModules.DuplicationsSOLVATIXTestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.SC16.SC16_MLG), typeof(Core.ConcreteModels.MLC.Concrete.SC16Front_Model), new SC16FrontTestStrategy()),
            };
            _testStrategies.AddRange(SC16Strategies);

            var lsiStrategies = new List<StrategyBinding<ITestStrategy>>() {
                new StrategyBinding<ITestStrategy>(null, typeof(Core.ConcreteModels.MLG.ATS3.ATS3_MLG), new ATS3.ATS3FullTest()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.ATS3.ATS3_MLG), typeof(Core.ConcreteModels.MWE.MWE_Model), new StandardModules.MWETestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.ATS3.ATS3_MLG), typeof(Core.ConcreteModels.SOLVATIX.SOLVATIX_Model), new StandardModules.LogicPointsSOLVATIXTestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.ATS3.ATS3_MLG), typeof(Core.ConcreteModels.MAI.MAI_Model), new StandardModules.MAITestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.ATS3.ATS3_MLG), typeof(Core.ConcreteModels.MLC.Concrete.ATS3Front_Model), new ATS3FrontTestStrategy()),
                };
            _testStrategies.AddRange(lsiStrategies);

            var SC64Strategies = new List<StrategyBinding<ITestStrategy>>()
            {
                new StrategyBinding<ITestStrategy>(null, typeof(Core.ConcreteModels.MLG.Concrete.SC64_MLG), new SC64.SC64FullTest()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.Concrete.SC64_MLG), typeof(Core.ConcreteModels.MWE.MWE_Model), new StandardModules.MWETestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.Concrete.SC64_MLG), typeof(Core.ConcreteModels.SOLVATIX.SOLVATIX_Model), new StandardModules.DuplicationsSOLVATIXTestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.Concrete.SC64_MLG), typeof(Core.ConcreteModels.MPW.MPW_Model), new StandardModules.MPWTestStrategy()),
                new StrategyBinding<ITestStrategy>(typeof(Core.ConcreteModels.MLG.Concrete.SC64_MLG), typeof(Core.ConcreteModels.MLC.Concrete.SC64Front_Model), new SC64.SC64FrontTest()),
            };
            _testStrategies.AddRange(SC64Strategies);
        }

  
        /// <summary>
        /// obj must not be null, because obj.Parent is read before any check.
        /// </summary>
        public static ITestStrategy Get(ConfigurationObject obj)
        {
            // Types are compared with ==, so a subclass of a registered model type does not match.
            // For an SC64_MLG with no parent, obj.Parent?.GetType() is null, which matches only
            // the SC64FullTest binding.
            var foundStrategy = _testStrategies
                                .Where(s => s.ParentType == obj.Parent?.GetType())
                                .FirstOrDefault(s => s.ModuleType == obj.GetType())?
                                .Strategy;

            // The status message and the log entry are both produced, but callers still receive
            // null and must handle it, as ZSZFullTest does by throwing.
            if (foundStrategy == null)
            {
                Reporter.StatusError(Core.Data.UserMessages.TestRoutineForDeviceNotFound);
                Reporter.Log(Core.LOG_ENTRY_TYPE.ERROR, "Test strategy for " + obj.Name + " was not found");
            }

            return foundStrategy;
        }
    }
}
