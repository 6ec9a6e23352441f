using IxvoNix.ViewModels.Events.Controllers;

namespace IxvoNix.ViewModels.Events.Interfaces
{
    /// <summary>
    /// A device view model with an event log: the observer reads events from the device, the
    /// controller keeps, filters and saves them.
    /// </summary>
    public interface IManagesEvents
    {
        IEventsObserver EventsObserver { get; }
        EventsController EventsController { get; }
    }
}
