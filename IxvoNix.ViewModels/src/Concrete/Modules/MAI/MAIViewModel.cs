/*
 * Presents one MAI_Model as a module view model. The constructor first checks the model type. It
 * then attaches a one-page buffer observer driven by MAIBufferHandlerStrategy and wraps each model
 * track in a TrackViewModel that points back here. Track states are read out as an array in model
 * order or cleared all at once, and observer blocking is passed down the tree of child managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI
{
    /// <summary>
    /// View model of an MAI input module (MAI_Model): its tracks and the buffer observer that sets
    /// their excitation states (MAIBufferHandlerStrategy, one bit per track).
    /// </summary>
    public class MAIViewModel : ModuleBaseViewModel, IManagesBuffers, IManagesTracks, IManager
    {
        private readonly MAI_Model _concreteConfObj;
        private List<TrackViewModel> tracks;

        public List<TrackViewModel> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        public IBuffersObserver BuffersObserver { get; }

        public MAIViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // Any other model type gives null from the cast, and the constructor throws before
            // building the observer or the tracks.
            _concreteConfObj = representedObj as MAI_Model ?? throw new ArgumentException("Represented object in MAIViewModel must be of type MAI_Model");

            BuffersObserver = new BufferObserver(this, 1);
            BuffersObserver.Strategy = new MAIBufferHandlerStrategy();
            AddComponent(BuffersObserver);

            Tracks = _concreteConfObj.Tracks.Select(x => new TrackViewModel(x) { ParentViewModel = this }).ToList();
        }

        public void DisableAll()
        {
            foreach (var track in Tracks)
            {
                // Every track is set to false, including tracks whose state is still null.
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
                // Own observers are blocked or unblocked first, then the same call goes down to
                // every child that is an IManager; other children are skipped.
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
