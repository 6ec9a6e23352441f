/*
 * Holds the status bar's bindable state: a temporary status with its message, the sync status, a
 * connection flag and two commands. The commands do no work themselves. They raise OnToggleBuffers
 * or OnToggleConnection, so whoever subscribes to those events carries out the toggle. ChangeState
 * sets a status and text and starts a timer built with ClearStatusBar and 5000. The two Handle
 * methods have event-handler signatures so they can be attached to sync and connection change
 * events.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using static IxvoNix.Core.Reporter;

namespace IxvoNix
{
    public class StatusBarViewModel : ViewModelBase
    {
        private STATUS status;
        /// <summary>
        /// Stays OFF until HandleChangeSyncState supplies a value.
        /// </summary>
        private SYNC_STATUS syncStatus = SYNC_STATUS.OFF;
        private string lastInfoText;
        private bool connectionState;

        public STATUS Status { get => status; set => SetProperty(ref status, value); }
        public SYNC_STATUS SyncStatus { get => syncStatus; set => SetProperty(ref syncStatus, value); }
        public string LastInfoText { get => lastInfoText; set => SetProperty(ref lastInfoText, value); }
        public bool ConnectionState { get => connectionState; set => SetProperty(ref connectionState, value); }
        public RelayCommand ToggleBuffersCommand { get => toggleBuffersCommand; set => SetProperty(ref toggleBuffersCommand, value); }
        public RelayCommand ToggleConnectionCommand { get => toggleConnectionCommand; set => SetProperty(ref toggleConnectionCommand, value); }

        public event System.EventHandler OnToggleBuffers;
        public event System.EventHandler OnToggleConnection;

        private RelayCommand toggleBuffersCommand;
        private RelayCommand toggleConnectionCommand;

        private Common.Library.SimpleTimer timer;

        public StatusBarViewModel()
        {
            ToggleBuffersCommand = new RelayCommand((System.Action)(() =>
            {
                OnToggleBuffers((object)this, System.EventArgs.Empty);
            }), null);

            ToggleConnectionCommand = new RelayCommand((System.Action)(() =>
            {
                OnToggleConnection(this, System.EventArgs.Empty);
            }), null);

            timer = new Common.Library.SimpleTimer(ClearStatusBar, 5000);
        }

        public void ChangeState(STATUS _status, string text)
        {
            Status = _status;
            LastInfoText = text;
            timer.Start();
        }

        /// <summary>
        /// Callback given to the timer: it returns the bar to OK with empty text, which is the idle
        /// state.
        /// </summary>
        private void ClearStatusBar()
        {
            Status = STATUS.OK;
            LastInfoText = string.Empty;
        }

        public void HandleChangeSyncState(object sneder, SYNC_STATUS status)
        {
            SyncStatus = status;
        }

        public void HandleChangeConnectionState(object sender, bool e)
        {
            ConnectionState = e;
        }
    }
}
