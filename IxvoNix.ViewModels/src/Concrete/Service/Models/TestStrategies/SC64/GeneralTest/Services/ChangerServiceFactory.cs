/*
 * Picks the state changer for a configuration object by its runtime type: SC16_MLG gets the
 * virtual-modules changer, SC64_MLG the standard one, and anything else throws
 * NotSupportedException.
 */
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using System;
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest.Services
{
    public static class ChangerServiceFactory
    {
        /// <summary>
        /// Creates an appropriate changer service for the selected device
        /// </summary>
        public static IStateChangerService Create(ConfigurationObject confObj)
        {
            switch (confObj)
            {
                // Cases are matched in order, so an SC16_MLG is handled here before the SC64_MLG
                // case is tried.
                case SC16_MLG sc16: return new VirtualModulesStateChanger();
                case SC64_MLG sc64: return new StandardModuleStateChanger();
                default: throw new NotSupportedException("Unsupported device type.");

            }
        }
    }
}
