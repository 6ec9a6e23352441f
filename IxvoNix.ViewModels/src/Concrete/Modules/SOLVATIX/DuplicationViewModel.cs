/*
 * Lets the user pick tracks for one object's track duplications, then step through the other
 * objects in its group. Each constructor builds one pool of candidate tracks from every IHasTracks
 * reached from the target's grandparent. The group is either the target track's sibling tracks or
 * the LEDs in the target LED's group. Switching users rebinds TracksDuplications to that user's
 * collection and moves a change handler onto it. Search rebuilds AvailableTracks from the pool,
 * leaving out entries the current user already has and applying SearchText.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.SOLVATIX
{
    using Base;
    using global::Common.Library;
    using Core;
    using Core.ConcreteModels;
    using Core.ConcreteModels.MLC;
    using Core.ConcreteModels.MLG;
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    public class DuplicationViewModel : ViewModelBase, ITracksDuplicationManager
    {
        private string searchText = "";
        private SafeObservableCollection<TrackDuplication> tracksDuplications;
        private SafeObservableCollection<TrackDuplication> availableTracks;
        private string goupHeader = string.Empty;

        /// <summary>
        /// Pool of every candidate, built once in the constructor and only read afterwards; Search
        /// rebuilds AvailableTracks from it, and lookups by address also go through it.
        /// </summary>
        private List<TrackDuplication> _allAvailableDuplications;
        /// <summary>
        /// Ordered group that the next and previous commands step through.
        /// </summary>
        private IUsesTrackDuplication[] _duplicationsUsersInGroup;
        private IUsesTrackDuplication _currentDuplicationUser;
        public SafeObservableCollection<TrackDuplication> TracksDuplications
        {
            get { return tracksDuplications; }
            set { SetProperty(ref tracksDuplications, value); }
        }

        public SafeObservableCollection<TrackDuplication> AvailableTracks
        {
            get { return availableTracks; }
            set { SetProperty(ref availableTracks, value); }
        }
        public string SearchText
        {
            get { return searchText; }
            set
            {
                SetProperty(ref searchText, value);
                Search();
            }
        }
        public string GroupHeader
        {
            get { return goupHeader; }
            set { SetProperty(ref goupHeader, value); }
        }
        public ParameterizedRelayCommand<TrackDuplication> AddTrackDuplicationCommand { get; }
        public RelayCommand SwitchCurrentToPreviousCommand { get; }
        public RelayCommand SwitchCurrentToNextCommand { get; }


        public DuplicationViewModel(TrackBase targetTrack)
        {
            // The pool comes from the grandparent's level, so a duplication can point at tracks
            // under other parents, not only at the target's siblings.
            var configurationParent = targetTrack.Parent.Parent ?? throw new ArgumentException();
            var targetHasTracks = targetTrack.Parent as IHasTracks ?? throw new ArgumentException("Track parent is not of Type IHasTracks");

            _allAvailableDuplications = configurationParent.Children.With(configurationParent)
                                             .OfType<IHasTracks>()
                                                      .SelectMany(x => x.GetTracks())
                                                      .Select(x => TrackDuplication.CreateFromTrack(x))
                                                      .ToList();


            // AvailableTracks must exist before SwitchRepresentedDuplicationUser runs below,
            // because its Search call begins by clearing this collection.
            AvailableTracks = new SafeObservableCollection<TrackDuplication>(_allAvailableDuplications);

            // Only siblings that implement IUsesTrackDuplication join the group; OfType skips
            // other tracks.
            _duplicationsUsersInGroup = targetHasTracks.GetTracks().OfType<IUsesTrackDuplication>().ToArray();

            SwitchRepresentedDuplicationUser((targetTrack as IUsesTrackDuplication) ?? throw new ArgumentException());

            AddTrackDuplicationCommand = new ParameterizedRelayCommand<TrackDuplication>(AddTrack);

            SwitchCurrentToNextCommand = new RelayCommand(SwitchCurrentToNext);

            SwitchCurrentToPreviousCommand = new RelayCommand(SwitchCurrentToPrevious);

            Search();
        }


        public DuplicationViewModel(LED targetLed)
        {

            var configurationParent = targetLed.Parent.Parent ?? throw new ArgumentException();
            var targetHasTracks = targetLed.Parent as IHasLEDs ?? throw new ArgumentException("Leds parent is not of Type IHasLEDs");

            _allAvailableDuplications = configurationParent.Children.With(configurationParent)
                                                           .OfType<IHasTracks>()
                                                                    .SelectMany(x => x.GetTracks())
                                                                    .Select(x => TrackDuplication.CreateFromTrack(x))
                                                                    .ToList();

            AvailableTracks = new SafeObservableCollection<TrackDuplication>(_allAvailableDuplications);

            // Here the group is only the LED group that contains the target LED, not every LED
            // under the parent.
            _duplicationsUsersInGroup = targetHasTracks.LEDGroups
                                                       .FirstOrDefault(x => x.LEDs.Contains(targetLed))
                                                       .LEDs.OfType<IUsesTrackDuplication>().ToArray();
            SwitchRepresentedDuplicationUser((targetLed as IUsesTrackDuplication) ?? throw new ArgumentException());


            AddTrackDuplicationCommand = new ParameterizedRelayCommand<TrackDuplication>(AddTrack);

            SwitchCurrentToNextCommand = new RelayCommand(SwitchCurrentToNext);

            SwitchCurrentToPreviousCommand = new RelayCommand(SwitchCurrentToPrevious);

            Search();
        }



        /// <summary>
        /// Past the last entry ElementAtOrDefault returns null and the current user is kept, so
        /// stepping stops at the ends instead of wrapping.
        /// </summary>
        private void SwitchCurrentToNext()
        {
            var currentIndex = _duplicationsUsersInGroup.IndexOf(_currentDuplicationUser);
            var next = _duplicationsUsersInGroup.ElementAtOrDefault(currentIndex + 1) ?? _currentDuplicationUser;
            SwitchRepresentedDuplicationUser(next);
        }

        private void SwitchCurrentToPrevious()
        {
            var currentIndex = _duplicationsUsersInGroup.IndexOf(_currentDuplicationUser);
            var previous = _duplicationsUsersInGroup.ElementAtOrDefault(currentIndex - 1) ?? _currentDuplicationUser;
            SwitchRepresentedDuplicationUser(previous);
        }

        /// <summary>
        /// Example: Name "T3" with Header "East" gives "T3 - East"; an empty or null header gives
        /// just "T3".
        /// </summary>
        private void SwitchRepresentedDuplicationUser(IUsesTrackDuplication nextUser)
        {
            GroupHeader = nextUser.Name + (string.IsNullOrEmpty(nextUser.Header) ? "" : " - " + nextUser.Header);

            // Detach from the previous user's collection first; otherwise removals there would
            // keep triggering Search after the view has moved on.
            if (TracksDuplications != null)
                TracksDuplications.CollectionChanged -= HandleTracksDuplicationsCollectionChanged;

            TracksDuplications = nextUser.TrackSignalDuplications;

            if (TracksDuplications != null)
                TracksDuplications.CollectionChanged += HandleTracksDuplicationsCollectionChanged;

            _currentDuplicationUser = nextUser;
            Search();
        }

        /// <summary>
        /// Finds the first candidate whose ParentAddress equals physicalAddress and whose Address
        /// equals trackAddress; with no match it passes null, which the private overload ignores.
        /// </summary>
        public void AddTrack(int physicalAddress, int trackAddress)
        {
            var trackToAdd = _allAvailableDuplications.FirstOrDefault(x => x.ParentAddress == physicalAddress && x.Address == trackAddress);
            AddTrack(trackToAdd);
        }

        /// <summary>
        /// Takes the candidate out of the visible list directly instead of running Search, and the
        /// comparer check keeps a track from being configured twice for the same user.
        /// </summary>
        private void AddTrack(TrackDuplication trackToAdd)
        {
            if (trackToAdd != null)
            {
                // remuevo el track de las tracks disponibles
                AvailableTracks.Remove(trackToAdd);

                IEqualityComparer<TrackDuplication> comparer = new TrackDuplicationComparer();
                // si no se encuentra aun en las configuradas, lo agrego 
                if (!TracksDuplications.Contains(trackToAdd, comparer))
                    TracksDuplications.Add(trackToAdd.DeepClone());
            }

        }

        /// <summary>
        /// Only removals refresh the list, which brings a removed track back into AvailableTracks;
        /// AddTrack removes the candidate itself when it adds one.
        /// </summary>
        private void HandleTracksDuplicationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
                Search();
        }

        /// <summary>
        /// Configured entries that match no candidate keep their addresses but lose their name,
        /// parent name and parent header, so they show up blank.
        /// </summary>
        public void MatchDuplicationsWithTracks()
        {
            IEqualityComparer<TrackDuplication> comparer = new TrackDuplicationComparer();

            foreach (TrackDuplication trackDuplication in TracksDuplications)
            {
                if (!_allAvailableDuplications.Contains(trackDuplication, comparer))
                {
                    trackDuplication.Name = string.Empty;
                    trackDuplication.ParentName = string.Empty;
                    trackDuplication.ParentHeader = string.Empty;
                }
            }
        }

        private void Search()
        {
            // Configured entries are deep copies, so they are matched by address and parent
            // address rather than by reference.
            IEqualityComparer<TrackDuplication> comparer = new TrackDuplicationComparer();
            var associatedDuplications = _allAvailableDuplications.Where(x => !TracksDuplications.Contains(x, comparer)).ToList();
            AvailableTracks.Clear();

            // With no search text the whole collection is replaced, which raises a property
            // change; otherwise the cleared collection is refilled in place.
            if (string.IsNullOrEmpty(SearchText))
            {
                AvailableTracks = new SafeObservableCollection<TrackDuplication>(associatedDuplications);
                return;
            }
            foreach (TrackDuplication track in associatedDuplications)
            {
                // Example: Address 12 matches text "1" but not "2", because the address test is a
                // prefix match; the three text fields match any substring regardless of case, so
                // "ab" finds the name "TrABc".
                if (SearchAddress(track, SearchText) || SearchParentName(track, SearchText) || SearchName(track, SearchText) || SearchParentHeader(track, SearchText))
                    AvailableTracks.Add(track);
            }

        }


        private bool SearchAddress(TrackDuplication track, string text)
        {
            return track.Address.ToString().StartsWith(text);
        }
        private bool SearchParentName(TrackDuplication track, string text)
        {
            return track.ParentName.ToLower().Contains(text.ToLower());
        }
        private bool SearchParentHeader(TrackDuplication track, string text)
        {
            return track.ParentHeader.ToLower().Contains(text.ToLower());
        }
        private bool SearchName(TrackDuplication track, string text)
        {
            return track.Name.ToLower().Contains(text.ToLower());
        }
    }
}
