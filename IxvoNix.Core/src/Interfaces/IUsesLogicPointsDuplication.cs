/*
 * Describes an object with a name, a header, an IManagesLogicPointsDuplications parent and a
 * SafeObservableCollection of LogicalPointDuplication entries, all exposed through getters.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.Core.Interfaces
{
    public interface IUsesLogicPointsDuplication
    {
        string Name { get; }
        string Header { get; }

        IManagesLogicPointsDuplications Parent { get; }
        SafeObservableCollection<LogicalPointDuplication> LogicalPointDuplications { get; }
    }
}
