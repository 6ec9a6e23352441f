/*
 * Builds the view model for a MAN configuration. The base configuration object is cast to
 * CZAZNT_MAN_Model, and a Modbus buffer observer using the MAN handler strategy is registered as a
 * component. One TrackViewModel is then created per model track, with this instance as its parent.
 * ToggleBlockObservers pushes a block state to this module's own observer components and down
 * through any child that is also a manager.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Modules;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MAN
{
    public class MANViewModel : ModuleBaseViewModel, IManagesBuffers, IManager
    {
        public SafeObservableCollection<TrackViewModel> Tracks
        {
            get { return tracks; }
            set { SetProperty(ref tracks, value); }
        }
        private SafeObservableCollection<TrackViewModel> tracks;

        private readonly CZAZNT_MAN_Model _concreteConfObj;

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public MANViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // An as-cast yields null when ConfObj is another type, and CreateTrackViewModels would
            // then throw on reading Tracks.
            _concreteConfObj = ConfObj as CZAZNT_MAN_Model;
            BuffersObserver = new ModbusBufferObserver(this)
            {
                Strategy = new MANBufferHandlerStrategy()
            };
            AddComponent(BuffersObserver);
            Tracks = new SafeObservableCollection<TrackViewModel>(CreateTrackViewModels());
        }

        private IEnumerable<TrackViewModel> CreateTrackViewModels()
        {
            return _concreteConfObj.Tracks.Select(x => new TrackViewModel(x) { ParentViewModel = this });
        }

        public void DisableAll()
        {
        }

        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var observer in GetComponents<IObserver>())
            {
                observer.ToggleBlock(observersBlocked);
            }
            // Recursing through IManager children lets a nested manager block its own observers
            // and, in turn, its children's.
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
