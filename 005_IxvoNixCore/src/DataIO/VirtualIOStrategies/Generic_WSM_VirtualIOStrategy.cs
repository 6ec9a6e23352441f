using IxvoNix.Core.DataIO.Bases;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    /// <summary>
    /// Has no members of its own, so it takes all its behaviour from the base strategy.
    /// </summary>
    public class Generic_WSM_VirtualIOStrategy : ModuleVirtualStrategy {
    }
}
