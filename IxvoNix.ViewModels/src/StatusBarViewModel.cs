using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Misc;
using System;

namespace IxvoNix.ViewModels
{
    /// <summary>
    /// A class for handling information and status display to the user.
    /// </summary>
    public class StatusBarViewModel : ViewModelBase
    {
        #region Constants
        /// <summary>
        /// How many entries should be kept before newer ones start replacing old ones.
        /// </summary>
        private const int ENTRIES_TO_KEEP = 128;

        /// <summary>
        /// How long will a new event be displayed for. Used when another wasn't given.
        /// </summary>
        private const int SHOW_STATUS_FOR_MS = 4200;
        #endregion Constants

        #region Fields
        private APPLICATION_STATUS status;
        private string lastInfoText;
        private bool showEntries;
        private SafeObservableCollection<StatusEntry> entries;
        private readonly SimpleTimer _timer;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Status of the IxvoNix application
        /// </summary>
        public APPLICATION_STATUS Status
        {
            get { return this.status; }
            set { SetProperty(ref this.status, value); }
        }

        /// <summary>
        /// text associated with the event.
        /// </summary>
        public string LastInfoText
        {
            get { return this.lastInfoText; }
            set { SetProperty(ref this.lastInfoText, value); }
        }

        /// <summary>
        /// Should all past status entries be shown to the user?
        /// </summary>
        public bool ShowEntries
        {
            get { return this.showEntries; }
            set
            {
                SetProperty(ref this.showEntries, value);
                ChangeEntriesColletion(value);
            }
        }

        /// <summary>
        /// Status entries list.
        /// See <see cref="StatusEntry"/> for more information.
        /// </summary>
        public SafeObservableCollection<StatusEntry> Entries
        {
            get { return this.entries; }
            set { SetProperty(ref this.entries, value); }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Creates a new instance of a <see cref="StatusBarViewModel"/>.
        /// </summary>
        public StatusBarViewModel()
        {
            _timer = new SimpleTimer(ClearStatusBar, SHOW_STATUS_FOR_MS);
            Entries = new SafeObservableCollection<StatusEntry>();
            // Entries start suppressed because the list is hidden until ShowEntries is set.
            this.Entries.IsSuppressed = true;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Change the <see cref="StatusBarViewModel"/> state.
        /// </summary>
        /// <param name="status">New status.</param>
        /// <param name="text">Additional info associated with the new state.</param>
        public void ChangeState(APPLICATION_STATUS status, string text)
        {
            // BUSY_NOT_KEPT shows BUSY and clears after the timeout. In both BUSY_NOT_* branches
            // the entry is left out of the history list.
            if (status == APPLICATION_STATUS.BUSY_NOT_KEPT)
            {
                Status = APPLICATION_STATUS.BUSY;
                LastInfoText = text;
                _timer.Start();
                return;
            }

            // BUSY_NOT_RESET has no timer restart, so BUSY stays visible until another status
            // replaces it.
            if (status == APPLICATION_STATUS.BUSY_NOT_RESET)
            {
                Status = APPLICATION_STATUS.BUSY;
                LastInfoText = text;
                return;
            }

            // The newest entry is placed at index 0. Once more than 128 entries exist, the oldest
            // one at the tail is dropped, so the list never holds more than 128.
            this.Entries.Insert(0, new StatusEntry(string.Format("{0:HH:mm:ss}: {1}", DateTime.Now, text), status));
            if (this.Entries.Count > ENTRIES_TO_KEEP)
                this.Entries.RemoveAt(this.Entries.Count - 1);

            Status = status;
            LastInfoText = text;
            // Restarting the timer gives every new status the full 4200 ms before ClearStatusBar
            // resets the display.
            _timer.Start();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Clears the <see cref="StatusBar"/> and sets the <see cref="APPLICATION_STATUS"/> to <see cref="APPLICATION_STATUS.NORMAL"/> after an event has timed out.
        /// </summary>
        private void ClearStatusBar()
        {
            Status = APPLICATION_STATUS.NORMAL;
            LastInfoText = string.Empty;
        }

        /// <summary>
        /// Used when changing the manner of displaying status events.
        /// </summary>
        private void ChangeEntriesColletion(bool showEntries)
        {
            // Showing the entries swaps in a fresh collection built from the current one. Hiding
            // them only marks the existing collection as suppressed.
            if (showEntries)
                Entries = new SafeObservableCollection<StatusEntry>(Entries);
            else
                Entries.IsSuppressed = true;
        }
        #endregion Private Methods
    }
}
