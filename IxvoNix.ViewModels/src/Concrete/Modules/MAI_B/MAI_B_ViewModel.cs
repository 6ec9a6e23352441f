/*
 * Presents one MAI_B_Model as a module view model that also serves a tap number decoder. The
 * constructor checks the model type and attaches a two-page buffer observer with
 * MAI_B_BufferHandlerStrategy. It then wraps the model tracks and builds
 * TappingPointsConfiguration from this view model. Connection, SourceTracks and Configuration
 * expose the same data under interface types: the model's connection, the track list and the model
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAI_B;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI_B
{
    /// <summary>
    /// View model of an MAI type B module (MAI_B_Model): current and point values of its tracks,
    /// the tap number decoded by the module and the tap range configuration
    /// (TappingPointsConfiguration), fed by two buffer pages (MAI_B_BufferHandlerStrategy).
    /// </summary>
    public class MAI_B_ViewModel : ModuleBaseViewModel, IManagesBuffers, IManagesTracks, IManager, IMangesTapNumberDecoder
    {
        private readonly MAI_B_Model _concreteConfObj;
        private List<TrackViewModel> tracks;
        private int currentTapNumber;

        public List<TrackViewModel> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        public int CurrentTapNumber
        {
            // A plain stored value; nothing in this class assigns it except through the setter.
            get => currentTapNumber;
            set => SetProperty(ref currentTapNumber, value);
        }

        public IBuffersObserver BuffersObserver { get; }

        public TappingPointsConfigurationViewModel TappingPointsConfiguration { get; }

        /// <summary>
        /// Read through ConfObj on each access, not cached.
        /// </summary>
        public DeviceConnection Connection => ConfObj.Connection;

        /// <summary>
        /// The same list as Tracks, seen through IMeasuresPointsTrack, which each TrackViewModel
        /// here implements.
        /// </summary>
        public IEnumerable<IMeasuresPointsTrack> SourceTracks => Tracks;

        public IHasTapRangeDecoderConfiguration Configuration => _concreteConfObj;

        public MAI_B_ViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // A wrong model type throws here, before the observer, the tracks or the tap
            // configuration exist.
            _concreteConfObj = representedObj as MAI_B_Model ?? throw new ArgumentException("Represented object in MAI_B_ViewModel must be of type MAI_B_Model");

            BuffersObserver = new BufferObserver(this, 2);
            BuffersObserver.Strategy = new MAI_B_BufferHandlerStrategy();
            AddComponent(BuffersObserver);

            Tracks = _concreteConfObj.Tracks.Select(x => new TrackViewModel(x) { ParentViewModel = this }).ToList();
            // Built after the tracks: it picks its source tracks from them.
            TappingPointsConfiguration = new TappingPointsConfigurationViewModel(this);
        }

        public void DisableAll()
        {
            foreach (var track in Tracks)
            {
                // Every track is set to false, null states included.
                track.BufferActive = false;
            }
        }

        public bool?[] GetStates()
        {
            return Tracks.Select(x => x.BufferActive).ToArray();
        }

        public int GetAddress()
        {
            return ConfObj.Address;
        }

        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var observer in GetComponents<IObserver>())
            {
                // Blocking goes to own observers first, then down to every IManager child.
                observer.ToggleBlock(observersBlocked);
            }

            foreach (var child in Children)
            {
                if (child is IManager manager)
                {
                    manager.ToggleBlockObservers(observersBlocked);
                }
            }
        }
    }
}
