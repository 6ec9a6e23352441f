/*
 * Presents a CZAZNT_MAC_6_Model module as a list of track view models with Modbus buffer
 * observation. The constructor adds a buffer observer using the MAC 6 handler strategy as a
 * component, then builds one track view model per model track, each linked back to this module.
 * DisableAll and ToggleBlockObservers then act on those tracks, components and child modules.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules
{
    public class CZAZNT_MAC_6ViewModel : ModuleBaseViewModel, IManagesBuffers
    {
        #region Inicjalizacja

        public CZAZNT_MAC_6ViewModel(Core.ConfigurationObject representedObj) : base(representedObj)
        {
            // The cast gives null for any other model type, and building the tracks below would
            // then throw, so ConfObj must be a CZAZNT_MAC_6_Model.
            _concreteConfObj = ConfObj as CZAZNT_MAC_6_Model;

            BuffersObserver = new ModbusBufferObserver(this);
            BuffersObserver.Strategy = new CZAZNT_MAC6BufferHandlerStrategy();

            AddComponent(BuffersObserver);

            // Copying into a List runs the lazy Select once, so each track keeps a single view
            // model instance instead of getting new ones on every enumeration.
            this.Tracks = new List<MAC_6_TrackViewModel>(this.CreateTrackViewModels());
        }

        private IEnumerable<MAC_6_TrackViewModel> CreateTrackViewModels()
        {
            return _concreteConfObj.Tracks.Select(x => new MAC_6_TrackViewModel(x)
            { ParentViewModel = this });
        }

        #endregion
        #region Parameters

        private List<MAC_6_TrackViewModel> _tracks;
        public List<MAC_6_TrackViewModel> Tracks { get => _tracks; set => this.SetProperty(ref _tracks, value); }

        private CZAZNT_MAC_6_Model _concreteConfObj;

        #endregion
        #region Buffers

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        #endregion
        public void DisableAll()
        {
            foreach (var item in Tracks)
                item.BufferActive = false;
        }

        /// <summary>
        /// Blocks or unblocks this module's own observer components, then passes the same flag to
        /// every child module that is an IManager, so the whole subtree switches together.
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var observer in this.GetComponents<IObserver>())
                observer.ToggleBlock(observersBlocked);

            foreach (var module in this.Children)
                if (module is IManager manager)
                    manager.ToggleBlockObservers(observersBlocked);
        }
    }
}
