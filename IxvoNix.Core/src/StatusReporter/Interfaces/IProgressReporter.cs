/*
 * Accepts a message in two ways: as a typed log entry or as an application-status progress update.
 */
namespace IxvoNix.Core.StatusReporter.Interfaces
{
    public interface IProgressReporter
    {
        void ReportLog(LOG_ENTRY_TYPE type, string message);
        void ReportProgress(APPLICATION_STATUS type, string message);
    }
}
