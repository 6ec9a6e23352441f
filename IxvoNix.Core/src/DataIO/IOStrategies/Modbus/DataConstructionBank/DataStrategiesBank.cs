/*
 * Picks the Modbus data construction strategy for a configuration object from a fixed table.
 * Top-level MLGBase objects are matched on module type alone. Other objects must match both module
 * type and parent type, taken from the object or passed in. The first matching entry wins, and
 * when none matches the shared empty strategy is returned instead of null.
 */
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies;
using System.Linq;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionBank
{
    public static class DataStrategiesBank
    {
        /// <summary>
        /// Built once, so the same strategy instances go to every caller. Entry order matters,
        /// since lookups take the first match.
        /// </summary>
        private static readonly StrategyBinding<IDataConstructor>[] _strategies =
        new StrategyBinding<IDataConstructor>[]
        {
            new StrategyBinding<IDataConstructor>(null, typeof(CZAZNT_MLG), new CZAZNTDataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_MAN_Model), new CZAZNT_MAN_DataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_SOLVATIX_Model), new CZAZNT_SOLVATIX_DataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_MWE_Model), new CZAZNT_MWE_DataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_MVA_Model), new CZAZNT_MVA_DataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_MKM_Model), new CZAZNT_MKM_DataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_MAC_6_Model), new CZAZNT_MAC_6_DataConstructionStrategy()),
            new StrategyBinding<IDataConstructor>(typeof(CZAZNT_MLG), typeof(CZAZNT_MAC_7_Model), new CZAZNT_MAC_7_DataConstructionStrategy())
        };

        public static IDataConstructor Get(ConfigurationObject obj)
        {
            // For an MLGBase the parent type is ignored; for a module such as a CZAZNT_MAN_Model,
            // its ParentType must also equal the entry's parent type.
            System.Func<StrategyBinding<IDataConstructor>, bool> predicate = (obj is MLGBase) ? IsSameModuleType(obj) : IsSameModuleTypeAndParentType(obj);

            var binding = _strategies.FirstOrDefault(predicate);
            // No match returns DataConstructionStrategyBase.Empty rather than null.
            return binding?.Strategy ?? DataConstructionStrategyBase.Empty;
        }

        /// <summary>
        /// Matches on module type and the given parentType, whatever obj.ParentType is and whether
        /// or not obj is an MLGBase.
        /// </summary>
        public static IDataConstructor Get(ConfigurationObject obj, System.Type parentType)
        {
            var binding = _strategies.FirstOrDefault(IsSameModuleTypeAndParentType(obj, parentType));
            return binding?.Strategy ?? DataConstructionStrategyBase.Empty;
        }

        private static System.Func<StrategyBinding<IDataConstructor>, bool> IsSameModuleTypeAndParentType(ConfigurationObject obj)
        {
            return item =>
                item.ModuleType == obj.Type &&
                item.ParentType == obj.ParentType;
        }

        private static System.Func<StrategyBinding<IDataConstructor>, bool> IsSameModuleTypeAndParentType(ConfigurationObject obj, System.Type parentType)
        {
            return item =>
                item.ModuleType == obj.Type &&
                item.ParentType == parentType;
        }

        private static System.Func<StrategyBinding<IDataConstructor>, bool> IsSameModuleType(ConfigurationObject obj)
        {
            return item =>
                item.ModuleType == obj.Type;
        }
    }
}
