using System;

using IxvoNix.Core.DataIO.Bases;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    /// <summary>
    /// Has no members of its own, so it adds nothing to the base strategy.
    /// </summary>
    [Obsolete]
    public class Generic_SOLVATIX_VirtualIOStrategy : ModuleVirtualStrategy {
    }
}
