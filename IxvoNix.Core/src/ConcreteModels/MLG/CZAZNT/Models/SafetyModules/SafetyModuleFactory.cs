using System;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;
using IxvoNix.Core.DataIO.FileHandlers.SafetyModules;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    /// <summary>
    /// Builds the safety module class that models a function identificator. Functions without a
    /// class of their own become a GenericSafetyModule.
    /// </summary>
    public static class SafetyModuleFactory
    {
        /// <summary>
        /// Default configurations of safety modules, one serialized module file per row, keyed
        /// by Device_id, Module_id (the function identificator) and Version.
        /// </summary>
        private const string DEFAULT_CONFIGURATIONS_TABLE = "SAFETY_MODULES_DEFAULT_CONFIGURATIONS";

        /// <summary>
        /// The device identificator of CZAZ-NT in the device catalogue.
        /// </summary>
        private const int CZAZNT_DEVICE_ID = 11;

        /// <summary>
        /// A new module of the function, with its name and descriptions from the catalogue.
        /// </summary>
        public static SafetyModuleBase Create(int id)
        {
            var info = SafetyModuleBase.GetInfo(id);
            SafetyModuleBase module = CreateConcrete(id) ?? new GenericSafetyModule(id);

            module.FunctionIdentificator = (ushort)id;
            if (info != null)
            {
                module.Header = info.Description;
                module.Description = info.LongDescription;
                module.Ident = info.Name;
            }

            // Modules that point at other modules resolve the pointers against this list while
            // translating; until the device's list is known, they get an empty one.
            if (module is IUsesSafetyList safetyList)
            {
                safetyList.SafetyInfos = Array.Empty<SafetyModuleShortInfo>();
            }

            return module;
        }

        /// <summary>
        /// A new module of the same function as the given one.
        /// </summary>
        public static SafetyModuleBase Create(SafetyModuleBase prototype)
        {
            return prototype == null ? null : Create(prototype.FunctionIdentificator);
        }

        /// <summary>
        /// A module of the function with its default settings from the database, or null when
        /// there are none.
        /// </summary>
        public static SafetyModuleBase CreateDefault(int id)
        {
            string configuration = IxvoNixDatabaseConnection.ReadDefaultConfiguration(DEFAULT_CONFIGURATIONS_TABLE, CZAZNT_DEVICE_ID, id);
            if (string.IsNullOrWhiteSpace(configuration))
            {
                return null;
            }

            var module = SafetyModuleConfigurationReader.Read(configuration);
            return module != null && module.FunctionIdentificator == id ? module : null;
        }

        private static SafetyModuleBase CreateConcrete(int id)
        {
            switch (id)
            {
                case 4: return new IDE_67();
                case 5: return new IDE_51();
                case 8: return new IDE_67N();
                case 9: return new IDE_46();
                case 12: return new IDE_49_1();
                case 13: return new IDE_51CL();
                case 14: return new IDE_DM_51LR14_1();
                case 15: return new IDE_DM_51LR14_2();
                case 17: return new IDE_66();
                case 27: return new IDE_27S_59S();
                case 30: return new IDE_81R1();
                case 31: return new IDE_81R2();
                case 35: return new IDE_55();
                case 36: return new IDE_RTD();
                case 37: return new IDE_62();
                case 38: return new IDE_VAMP();
                case 39: return new IDE_49_2();
                case 40: return new IDE_51N();
                case 41: return new IDE_SPZ();
                case 42: return new IDE_SCO();
                case 48: return new IDE_LRW();
                case 49: return new IDE_ZS();
                case 50: return new IDE_SC();
                case 51: return new IDE_ISO();
                default: return null;
            }
        }
    }
}
