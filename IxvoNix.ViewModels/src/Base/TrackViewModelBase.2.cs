/*
 * Holds per-track view state that module view models build on. BufferActive is the flag the buffer
 * strategies clear or set from status bits, and two replaceable relay commands handle copying and
 * pasting track settings. Every setter goes through ViewModelBase.SetProperty instead of assigning
 * the field directly.
 */
using Common.Library;
using IxvoNix.Connect;
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.ViewModels.Base
{
    public class TrackViewModelBase : ViewModelBase
    {
       
        #region Properties
        /// <summary>
        /// BufferUtils.Unset clears this for whole track lists when a strategy receives null data.
        /// </summary>
        private bool bufferActive;
        /// <summary>
        /// Przeznaczone do prezentacji obecności sygnałów. Wykorzystuje bufory
        /// </summary>
        public bool BufferActive
        {
            get { return bufferActive; }
            set { SetProperty(ref bufferActive, value); }
        }

        private RelayCommand copyTrackSettingsCommand;
        public RelayCommand CopyTrackSettingsCommand
        {
            get { return copyTrackSettingsCommand; }
            set { SetProperty(ref copyTrackSettingsCommand, value); }
        }

        private RelayCommand pasteTrackSettingsCommand;
        public RelayCommand PasteTrackSettingsCommand
        {
            get { return pasteTrackSettingsCommand; }
            set { SetProperty(ref pasteTrackSettingsCommand, value); }
        }
        #endregion

    }
}
