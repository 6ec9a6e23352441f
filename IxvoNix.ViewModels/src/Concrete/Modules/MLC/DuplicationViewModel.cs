/*
 * Lets the user pick tracks from the whole device to duplicate onto an LED of an LED group, and
 * steps through the group's LEDs. The constructor gathers candidate tracks from the top of the
 * configuration hierarchy into TrackList, and Search filters them into SearchResults whenever
 * SearchText changes. AddTrack takes a track out of both lists and adds a duplication of it to the
 * current LED's TrackSignalDuplications. When the handler is subscribed, it returns removed items
 * to TrackList so they can be picked again. SearchResults must exist before any call to Search.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using System.Linq;
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class DuplicationViewModel : ViewModelBase
    {
        private ConfigurationObject device;
        private ConfigurationObject parentConfigurationObject;
        private LEDDisplayViewModel parentViewModel;
        private string searchText = "";
        private string name = "LED";

        private LEDViewModel currentLED;
        private SafeObservableCollection<LEDViewModel> ledViewModels;
        /// <summary>
        /// Pool that Search filters. AddTrack takes tracks out of it, and the handler for removed
        /// duplications puts them back.
        /// </summary>
        List<TrackBase> trackList;
        private SafeObservableCollection<TrackBase> searchResults;

        public ParameterizedRelayCommand<int> switchRepresentedLEDCommand;
        private ParameterizedRelayCommand<TrackBase> addTrackCommand;

        /// <summary>
        /// The group that holds the LED, and that LED's position in it. SwitchRepresentedLED moves
        /// the position and reads the LED from LedViewModels, which is this group's LEDs
        /// collection.
        /// </summary>
        LedGroupViewModel CurrentLedGroup = null;
        int CurrentLedIndex;

        public ConfigurationObject Device { get => device; set => SetProperty(ref device, value); }
        public ConfigurationObject ParentConfigurationObject { get => parentConfigurationObject; set => SetProperty(ref parentConfigurationObject, value); }
        public LEDDisplayViewModel ParentViewModel { get => parentViewModel; set => SetProperty(ref parentViewModel, value); }
        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);
                // Each assignment re-runs the filter straight away.
                Search();
            }
        }
        public string Name { get => name; set => SetProperty(ref name, value); }
        public LEDViewModel CurrentLED { get => currentLED; set => SetProperty(ref currentLED, value); }
        public SafeObservableCollection<LEDViewModel> LedViewModels { get => ledViewModels; set => SetProperty(ref ledViewModels, value); }
        public List<TrackBase> TrackList { get => trackList; set => SetProperty(ref trackList, value); }
        public SafeObservableCollection<TrackBase> SearchResults { get => searchResults; set => SetProperty(ref searchResults, value); }

        public ParameterizedRelayCommand<int> SwitchRepresentedLEDCommand { get => switchRepresentedLEDCommand; set => SetProperty(ref switchRepresentedLEDCommand, value); }
        public ParameterizedRelayCommand<TrackBase> AddTrackCommand { get => addTrackCommand; set => SetProperty(ref addTrackCommand, value); }

        public DuplicationViewModel(LEDViewModel ledVM)
        {
            

            ParentConfigurationObject = ledVM.ParentViewModel.Parent;

            // FirstOrDefault gives null when the LED is in none of its display's groups, and the
            // reads of CurrentLedGroup.LEDs below then throw, so the LED must belong to a group.
            CurrentLedGroup = ledVM.ParentViewModel.LedGroups.FirstOrDefault(x => x.LEDs.Contains(ledVM));

            SearchResults = new SafeObservableCollection<TrackBase>();

            LedViewModels = CurrentLedGroup.LEDs;
            CurrentLED = ledVM;
            // The position is found by reference within the group. For the third LED the index is
            // 2, and Name becomes "LED 3".
            CurrentLedIndex = CurrentLedGroup.LEDs.ToList().FindIndex(l => l == ledVM);

            Name = $"LED {CurrentLedIndex+1}";

            Device = ledVM.ParentViewModel.Parent.GetHierarchyTop();

            TrackList = new List<TrackBase>();

            // Candidates are the top device's own tracks, when it has any, plus those of each
            // direct child that has tracks. A child whose type implements an interface named
            // IUsesTrackDuplication is skipped.
            if (Device is IHasTracks)
            {
                TrackList.AddRange((Device as IHasTracks).GetTracks());
            }

            foreach (var item in Device.Children.OfType<IHasTracks>())
            {
                // GetInterface looks the interface up by its simple name, so an interface of that
                // name counts whatever its namespace.
                if (item.GetType().GetInterface("IUsesTrackDuplication")!=null) continue;
                TrackList.AddRange(item.GetTracks());
            }

            if(CurrentLED.RepresentedLED.GetType().IsAssignableFrom(typeof(SafeObservableCollection<TrackBase>)))
            {
                (CurrentLED.RepresentedLED as IUsesTrackDuplication).TrackSignalDuplications.CollectionChanged += TrackSignalDuplications_CollectionChanged;
            }

            AddTrackCommand = new ParameterizedRelayCommand<TrackBase>(AddTrack);

            SwitchRepresentedLEDCommand = new ParameterizedRelayCommand<int>(SwitchRepresentedLED);

            // SearchText is still empty here, so SearchResults becomes a copy of the whole
            // TrackList.
            Search();
        }

        private void TrackSignalDuplications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are handled. Each removed item becomes a candidate again, the Contains
            // check keeps repeats out of TrackList, and Search then refreshes the visible list.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var track in e.OldItems.Cast<TrackBase>().ToList())
                {
                    if (!TrackList.Contains(track))
                    {
                        TrackList.Add(track);
                    }
                }
                Search();
            }
        }

        private void SwitchRepresentedLED(int value)
        {
            CurrentLedIndex += value;
            // Example: with four LEDs and the index at 3, a step of +1 gives 4, which LimitToRange
            // brings back to 3, so the last LED stays shown.
            CurrentLedIndex = MathUtils.LimitToRange(CurrentLedIndex, 0, ledViewModels.Count - 1);
            CurrentLED = ledViewModels[CurrentLedIndex];
            Name = $"LED {CurrentLedIndex + 1}";
            
        }

        /// <summary>
        /// With an empty text, SearchResults is replaced by a new collection copied from TrackList.
        /// Otherwise the cleared collection is refilled with tracks whose address, name, parent
        /// name or parent header contains the text, ignoring case. Example: "out" matches a track
        /// named "Output 2". Every test reads track.Parent, so each track needs a parent.
        /// </summary>
        private void Search()
        {
            if (SearchResults == null) throw new System.NullReferenceException("SearchResults cannot be null");
            SearchResults.Clear();
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchResults = new SafeObservableCollection<TrackBase>(TrackList);
                return;
            }

            string searchLower = SearchText.ToLower();

            foreach (TrackBase track in TrackList)
            {
                if (        track.Address.ToString().ToLower().Contains(searchLower) ||
                            track.Name.ToLower().Contains(searchLower) ||
                            track.Parent.Name.ToLower().Contains(searchLower) ||
                            track.Parent.Header.ToLower().Contains(searchLower)
                            )
                {
                    SearchResults.Add(track);
                }
            }
        }

        private void AddTrack(TrackBase trackToAdd)
        {
            if (trackToAdd == null) return;

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so Invoke runs these
            // removals synchronously before the duplication is built.
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                TrackList.Remove(trackToAdd);
                SearchResults.Remove(trackToAdd);
            });

            // The track stays out of both lists even when the check below finds an equal
            // duplication and nothing is added. TrackDuplicationComparer decides what counts as
            // equal.
            var duplications = (CurrentLED.RepresentedLED as IUsesTrackDuplication).TrackSignalDuplications;
            var duplication = TrackDuplication.CreateFromTrack(trackToAdd);
            if (duplications.Contains(duplication, new TrackDuplicationComparer())) return;

            duplications.Add(duplication);
        }
    }
}
