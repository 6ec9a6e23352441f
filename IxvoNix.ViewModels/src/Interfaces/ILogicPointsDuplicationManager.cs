using Common.Library;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.ViewModels.Interfaces
{
    /// <summary>
    /// Edits the logic points duplicated by one element (a LED or a track): the definitions that
    /// can be chosen, the duplications already set and the command that adds one.
    /// </summary>
    public interface ILogicPointsDuplicationManager
    {
        SafeObservableCollection<LogicPointDefinition> CurrentDefinitions { get; }
        SafeObservableCollection<LogicalPointDuplication> CurrentDuplications { get; }
        ParameterizedRelayCommand<LogicPointDefinition> AddLogicPointDuplicationCommand { get; }
    }
}
