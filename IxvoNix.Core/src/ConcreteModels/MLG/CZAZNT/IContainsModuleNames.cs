/*
 * Read-only map from a byte key to a module name.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT
{
    public interface IContainsModuleNames
    {
        IReadOnlyDictionary<byte, string> ModuleNames { get; }
    }
}
