/*
 * Tracks the kind, status, target and progress of one operation against a total, and forwards log
 * and status messages.
 */
using IxvoNix.Core.DataIO.Progress.Enums;

namespace IxvoNix.Core.DataIO.Progress
{
    public interface IProgressObserver
    {
        OPERATION_STATUS Status { get; }

        OPERATION_TYPE Type { get; set; }

        int Progress { get; set; }
        int Total { get; set; }

        string Target { get; set; }

        /// <summary>
        /// Increment steps by 1 unless the caller gives another value.
        /// </summary>
        void Increment(int value = 1);

        void SetStatus(OPERATION_STATUS status);
        /// <summary>
        /// The two reset methods each take a new total, one for a configuration pass and one for a
        /// labels pass.
        /// </summary>
        void ResetToConfig(int total);
        void ResetToLabels(int total);

        void ReportLog(LOG_ENTRY_TYPE type, string message);
        void ReportStatus(APPLICATION_STATUS status, string message);
    }
}
