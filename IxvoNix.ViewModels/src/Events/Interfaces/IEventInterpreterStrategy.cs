using System.Collections.Generic;
using IxvoNix.ViewModels.Events.EventReports;

namespace IxvoNix.ViewModels.Events.Interfaces
{
    /// <summary>
    /// Fills the operator-facing source and description of event reports from the device's
    /// configuration; reports are changed in place and handed back.
    /// </summary>
    public interface IEventInterpreterStrategy
    {
        IEnumerable<EventReport> Handle(IEnumerable<EventReport> incomingEvents);
        EventReport Handle(EventReport incomingReport);
    }
}
