/*
 * Exposes commands to add a track duplication and switch current to previous or next. It also
 * holds two observable collections, one of duplications and one of available tracks, along with a
 * search text and a group header, and offers a matching step between duplications and tracks.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.ViewModels.Interfaces
{
    public interface ITracksDuplicationManager
    {
        ParameterizedRelayCommand<TrackDuplication> AddTrackDuplicationCommand { get; }
        RelayCommand SwitchCurrentToPreviousCommand { get; }
        RelayCommand SwitchCurrentToNextCommand { get; }

        SafeObservableCollection<TrackDuplication> TracksDuplications { get; }
        SafeObservableCollection<TrackDuplication> AvailableTracks { get; }
        string GroupHeader { get; }

        string SearchText { get; set; }

        void MatchDuplicationsWithTracks();
    }
}
