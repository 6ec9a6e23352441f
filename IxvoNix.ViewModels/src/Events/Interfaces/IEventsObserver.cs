using System.Collections.Generic;
using System.Threading;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Events.EventReports;

namespace IxvoNix.ViewModels.Events.Interfaces
{
    /// <summary>
    /// Reads a device's event log: polled like the other observers while active, or fetched on
    /// demand (all events, or the newest count of them).
    /// </summary>
    public interface IEventsObserver : IObserver
    {
        /// <summary>
        /// Lazy: events are read from the device as the result is enumerated.
        /// </summary>
        IEnumerable<EventReport> FetchAll(CancellationToken ct);
        IEnumerable<EventReport> FetchNumberOf(CancellationToken ct, ushort count);
    }
}
