using IxvoNix.ViewModels.Events.EventReports;

namespace IxvoNix.ViewModels.Events.Interfaces
{
    /// <summary>
    /// Turns one raw event record read from a device into an event report.
    /// </summary>
    public interface IEventReportTranslator
    {
        EventReport Translate(byte[] data);
    }
}
