/*
 * Builds the view model for a WSM module. It wraps the module's first three model tracks in
 * TrackViewModels laid out as eight list slots, and it registers a buffer observer that uses
 * WSMBufferHandlerStrategy as a component. Each track view model points back to this instance as
 * its parent. DisableAll clears the buffer flag on every real track. ToggleBlockObservers sends a
 * block or unblock to this module's observers and then down through child managers.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Concrete.Modules.WSM
{
    public class WSMViewModel : ModuleBaseViewModel, IManagesBuffers, IManager
    {
        private List<TrackViewModel> tracks;
        public List<TrackViewModel> Tracks
        {
            get { return tracks; }
            set { SetProperty(ref tracks, value); }
        }

        private readonly WSM_Model _concreteConfObj;
        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public WSMViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // The configuration object must be a WSM_Model with at least three tracks; otherwise
            // `as` gives null, or indexing fails, when the tracks are built.
            _concreteConfObj = ConfObj as WSM_Model;
            BuffersObserver = new BufferObserver(this, 2);
            BuffersObserver.Strategy = new WSMBufferHandlerStrategy();
            AddComponent(BuffersObserver);

            // The list constructor runs the iterator once, so each of the three TrackViewModels is
            // created once and shared by its two slots; enumerating CreateTrackViewModels again
            // would create new instances.
            Tracks = new List<TrackViewModel>(CreateTrackViewModels());
        }

        /// <summary>
        /// Yields eight slots in this order: track 0, track 0, null, track 1, track 1, null, track
        /// 2, track 2. Both slots of a pair refer to the same view model, and the nulls sit between
        /// the pairs.
        /// </summary>
        private IEnumerable<TrackViewModel> CreateTrackViewModels()
        {
            //Track - left track, left spaceholder
            var firstTrack = new TrackViewModel(_concreteConfObj.Tracks[0])
            {
                ParentViewModel = this
            };

            yield return firstTrack;
            yield return firstTrack;
            yield return null;

            var secondTrack = new TrackViewModel(_concreteConfObj.Tracks[1])
            {
                ParentViewModel = this
            };

            yield return secondTrack;
            yield return secondTrack;
            yield return null;

            var thirdTrack = new TrackViewModel(_concreteConfObj.Tracks[2])
            {
                ParentViewModel = this
            };

            yield return thirdTrack;
            yield return thirdTrack;
        }


        /// <summary>
        /// Disables buffers of all tracks.
        /// </summary>
        public void DisableAll()
        {
            foreach (var track in Tracks)
            {
                // The null check skips the two separator slots. Each real track is reached twice,
                // once for each of its slots, and set to false both times.
                if (track != null) { track.BufferActive = false; }
            }
        }

        /// <summary>
        /// Blocks or unblocks this module's own IObserver components first, then recurses into
        /// every child that is an IManager, so the whole subtree changes together; other children
        /// are skipped.
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var observer in GetComponents<IObserver>())
            {
                observer.ToggleBlock(observersBlocked);
            }

            foreach (var child in Children)
            {
                if (child is IManager childManager)
                {
                    childManager.ToggleBlockObservers(observersBlocked);
                }

            }
        }
    }
}
