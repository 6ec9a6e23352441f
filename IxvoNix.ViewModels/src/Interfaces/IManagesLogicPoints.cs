using System.Collections.ObjectModel;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;

namespace IxvoNix.ViewModels.Interfaces
{
    /// <summary>
    /// A device view model that shows the states of its output logic points: the controller holds
    /// one binding per point, the observer polls the states from the device.
    /// </summary>
    public interface IManagesLogicPoints
    {
        ObservableCollection<LogicPointDefinition> LogicPointDefinitionsOutputs { get; }
        LogicPointsController LogicPointsController { get; }
        ILogicPointsObserver LogicPointsObserver { get; }
    }
}
