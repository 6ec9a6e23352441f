/*
 * Wraps a track model of type T for the view and exposes commands that copy its settings to, or
 * paste them from, the shared SettingsClipboard.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Misc;

namespace IxvoNix.ViewModels.Base
{
    public class TrackViewModelBase<T> : ViewModelBase where T : TrackBase
    {
        public bool? BufferActive
        {
            get => bufferActive;
            set => SetProperty(ref bufferActive, value);
        }

        private T representedTrack;
        /// <summary>
        /// Nullable, but it starts as false rather than null.
        /// </summary>
        private bool? bufferActive = false;

        public T RepresentedTrack
        {
            get => representedTrack;
            set => SetProperty(ref representedTrack, value);
        }

        public RelayCommand CopyTrackSettingsCommand { get; }
        public RelayCommand PasteTrackSettingsCommand { get; }

        public TrackViewModelBase(T track)
        {
            RepresentedTrack = track;

            CopyTrackSettingsCommand = new RelayCommand(CopySettingsToClipboard);
            PasteTrackSettingsCommand = new RelayCommand(PasteSettingsCommand);
        }

        /// <summary>
        /// Does nothing when the track doesn't implement ICopyable; pasting follows the same rule.
        /// </summary>
        private void CopySettingsToClipboard()
        {
            if (RepresentedTrack is ICopyable copyable)
            {
                SettingsClipboard.Copy(copyable);
            }
        }

        private void PasteSettingsCommand()
        {
            if (RepresentedTrack is ICopyable pasteable)
            {
                SettingsClipboard.Paste(pasteable);
            }
        }
    }
}
