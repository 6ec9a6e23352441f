/*
 * Holds a list of short safety module info records that cannot be edited through this type, only
 * replaced as a whole through the setter.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces
{
    public interface IUsesSafetyList
    {
        IReadOnlyList<SafetyModuleShortInfo> SafetyInfos { get; set; }
    }
}
