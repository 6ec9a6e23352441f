using IxvoNix.ViewModels.Buffers;

namespace IxvoNix.ViewModels.LogicPoints.Interfaces
{
    /// <summary>
    /// Polls the states of a device's logic points; switched on and off from the logic points
    /// view (ToggleActive).
    /// </summary>
    public interface ILogicPointsObserver : IObserver
    {
    }
}
