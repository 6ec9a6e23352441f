/*
 * Gives read-only access to safety modules, together with a list of their short info records.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces
{
    public interface IManagesSafetyModules
    {
        IReadOnlyList<SafetyModuleBase> SafetyModules { get; }

        IReadOnlyList<SafetyModuleShortInfo> SafetyInfos { get; } 
    }
}
