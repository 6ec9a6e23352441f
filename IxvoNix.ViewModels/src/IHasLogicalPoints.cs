/*
 * Returns a collection of the logical point duplications a view model holds.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.ViewModels
{
    public interface IHasLogicalPoints
    {
        SafeObservableCollection<LogicalPointDuplication> GetLogicalPointDuplications();
    }
}
