using IxvoNix.ViewModels.Recorders.Interfaces;

namespace IxvoNix.ViewModels.Interfaces
{
    /// <summary>
    /// A device view model that owns a disturbance recorder and lists, downloads and starts its
    /// recordings through the controller.
    /// </summary>
    public interface IManagesRecorders
    {
        IRecorderController RecorderController { get; }
    }
}
