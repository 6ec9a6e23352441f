/*
 * Picks the virtual IO strategy for a virtual configuration object. It first searches a table
 * keyed by parent device type and module type, then falls back to a table keyed by module type
 * alone. Both tables are built once in the static constructor. Every caller gets the same strategy
 * instances, so one strategy object serves all matching modules.
 */
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Bank
{
    public static class VirtualStrategiesBank
    {
        /// <summary>
        /// Each binding pairs a parent device type with a module type; note that ZSZ parents bind
        /// ZSZ_SOLVATIX_Model while ATS3 and SC16 parents bind SOLVATIX_Model.
        /// </summary>
        private static readonly List<StrategyBinding<ModuleVirtualStrategy>> _deviceSpecificStrategies;
        /// <summary>
        /// Fallback strategies keyed only by module type, used when no parent-specific binding
        /// matches.
        /// </summary>
        private static readonly Dictionary<Type, ModuleVirtualStrategy> _genericStrategies;
        static VirtualStrategiesBank()
        {
            _deviceSpecificStrategies = new List<StrategyBinding<ModuleVirtualStrategy>>()
            {
                new StrategyBinding<ModuleVirtualStrategy>(typeof(ZSZ_MLG), typeof(MWE_Model), new ZSZ_MWE_VirtualIOStrategy()),
                new StrategyBinding<ModuleVirtualStrategy>(typeof(ZSZ_MLG), typeof(ZSZ_SOLVATIX_Model), new ZSZ_SOLVATIX_VirtualIOStrategy()),
                new StrategyBinding<ModuleVirtualStrategy>(typeof(ZSZ_MLG), typeof(WSM_Model), new ZSZ_WSM_VirtualIOStrategy()),

                new StrategyBinding<ModuleVirtualStrategy>(typeof(ATS3_MLG), typeof(SOLVATIX_Model), new ATS3_SOLVATIX_VirtualIOStrategy()),
                new StrategyBinding<ModuleVirtualStrategy>(typeof(ATS3_MLG), typeof(MWE_Model), new ATS3_MWE_VirtualIOStrategy()),

                new StrategyBinding<ModuleVirtualStrategy>(typeof(SC16_MLG), typeof(SOLVATIX_Model), new SC16_SOLVATIX_VirtualIOStrategy()),
            };

            _genericStrategies = new Dictionary<Type, ModuleVirtualStrategy>
            {
                [typeof(MAI_Model)] = new Generic_MAI_VirtualIOStrategy(),
                [typeof(MWE_Model)] = new Generic_MWE_VirtualIOStrategy(),
                [typeof(SOLVATIX_Model)] = new Generic_SOLVATIX_VirtualIOStrategy(),
                [typeof(WSM_Model)] = new Generic_WSM_VirtualIOStrategy(),
            };
        }

        /// <summary>
        /// Example: a WSM_Model under a ZSZ_MLG gets the ZSZ_WSM strategy, while the same module
        /// under an ATS3_MLG has no binding and gets Generic_WSM; a ZSZ_SOLVATIX_Model under a
        /// non-ZSZ parent matches neither table and throws.
        /// </summary>
        public static ModuleVirtualStrategy Get(ConfigurationObject obj)
        {
            // Only virtual objects may be resolved; a non-virtual input is rejected before any
            // lookup.
            if (!obj.IsVirtual)
                throw new ArgumentException("Input module is not virtual");

            // Look for device specific virtual IO strategy first
            ModuleVirtualStrategy strategy = _deviceSpecificStrategies
                .Where(s => s.ParentType == obj.Parent.GetType())
                .FirstOrDefault(s => s.ModuleType == obj.Type)?.Strategy;

            // Type comparisons in the lookup are exact equality, so a subclass of a listed parent
            // or module type does not match its base type's entry.
            if (strategy == null)
            {
                _genericStrategies.TryGetValue(obj.Type, out ModuleVirtualStrategy generic);
                // When both lookups miss, the caller gets NotImplementedException rather than
                // null.
                strategy = generic ?? throw new NotImplementedException("Failed to match module with virtual strategy");
            }

            return strategy;
        }
    }
}
