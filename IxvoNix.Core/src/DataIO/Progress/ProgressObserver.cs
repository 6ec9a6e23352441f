using IxvoNix.Core.DataIO.Progress.Enums;

namespace IxvoNix.Core.DataIO.Progress
{
    /// <summary>
    /// Progress of one fetch or write that a view can bind to: how many of how many half-pages or
    /// labels are done, for which target, and how the operation ended. Log entries and status
    /// messages go to the <see cref="Reporter"/>.
    /// </summary>
    public class ProgressObserver : ObservableModel, IProgressObserver
    {
        private OPERATION_STATUS status;
        private OPERATION_TYPE type;
        private int progress;
        private int total;
        private string target;

        public OPERATION_STATUS Status { get => status; private set => SetProperty(ref status, value); }
        public OPERATION_TYPE Type { get => type; set => SetProperty(ref type, value); }
        public int Progress { get => progress; set => SetProperty(ref progress, value); }
        public int Total { get => total; set => SetProperty(ref total, value); }
        public string Target { get => target; set => SetProperty(ref target, value); }

        public void Increment(int value = 1)
        {
            Progress += value;
        }

        public void SetStatus(OPERATION_STATUS status)
        {
            Status = status;
        }

        public void ResetToConfig(int total)
        {
            Reset(OPERATION_TYPE.CONFIGURATION, total);
        }

        public void ResetToLabels(int total)
        {
            Reset(OPERATION_TYPE.LABELS, total);
        }

        public void ReportLog(LOG_ENTRY_TYPE type, string message)
        {
            Reporter.Log(type, message);
        }

        public void ReportStatus(APPLICATION_STATUS status, string message)
        {
            Reporter.Status(status, message);
        }

        private void Reset(OPERATION_TYPE operationType, int newTotal)
        {
            Type = operationType;
            Progress = 0;
            Total = newTotal;
        }
    }
}
