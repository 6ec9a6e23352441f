/*
 * Module view model for a ZSZ_SOLVATIX configuration object. The constructor builds one track view
 * model per configured track and registers a buffer observer that uses a SOLVATIX-specific
 * strategy. The close, open and clear commands take a track number and go through a manual
 * excitement controller. ITrackStateManager's set and clear orders reuse those same requests and
 * record the outcome on the track. Blocking observers spreads from this module down to every child
 * that is itself a manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Modules;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules
{
    public class ZSZ_SOLVATIXViewModel : ModuleBaseViewModel, IManagesBuffers, ITrackStateManager
    {
        #region Pola i Właściwości

        /// <summary>
        /// Pole ścieżek danych.
        /// </summary>
        private SafeObservableCollection<SOLVATIXTrackViewModel> tracks;

        /// <summary>
        /// Pole modelu konfiguracji SOLVATIX-ka.
        /// </summary>
        private readonly ZSZ_SOLVATIX_Model _concreteConfObj;

        /// <summary>
        /// Pole referencji kontrolera wzbudzania SOLVATIX-ka
        /// </summary>
        private readonly ZSZManualExcitementController _excitementController;

        /// <summary>
        /// Właściwość ścieżek danych.
        /// </summary>
        public SafeObservableCollection<SOLVATIXTrackViewModel> Tracks
        {
            get => tracks;

            set => SetProperty(ref tracks, value);
        }

        /// <summary>
        /// Komenda zlecenia zamknięcia.
        /// </summary>
        public ParameterizedAsyncRelayCommand<byte> SendCloseRequestCommand { get; }

        /// <summary>
        /// Komenda zlecenia otwarcia.
        /// </summary>
        public ParameterizedAsyncRelayCommand<byte> SendOpenRequestCommand { get; }

        /// <summary>
        /// Komenda zlecenia wyzerowania.
        /// </summary>
        public ParameterizedAsyncRelayCommand<byte> SendClearRequestCommand { get; }

        /// <summary>
        /// Właściwość interfejsu zarządcy buforów.
        /// </summary>
        public BuffersController BuffersController { get; }

        /// <summary>
        /// Właściwość interfejsu obserwatora buforów.
        /// </summary>
        public IBuffersObserver BuffersObserver { get; }

        /// <summary>
        /// Each read builds a new array holding only the tracks that implement IStateSetable, so
        /// changing the returned list leaves Tracks untouched.
        /// </summary>
        IList<IStateSetable> ITrackStateManager.Tracks => Tracks.OfType<IStateSetable>().ToArray();

        int ITrackStateManager.Address => ConfObj.Address;

        #endregion

        /// <summary>
        /// The configuration must be a ZSZ_SOLVATIX_Model. The `as` cast gives null for any other
        /// type, and CreateTrackViewModels then fails when it reads Tracks.
        /// </summary>
        public ZSZ_SOLVATIXViewModel(ConfigurationObject representedObj) : base(representedObj) 
        {
            // Pobieramy konkretny model konfiguracji.
            _concreteConfObj = ConfObj as ZSZ_SOLVATIX_Model;

            //instancja kontrolera wzbudzenia drogi
            this._excitementController = new ZSZManualExcitementController(_concreteConfObj);

            // Tworzymy obsługę BF.
            BuffersObserver = new BufferObserver(this, 1)
            {
                Strategy = new ZSZ_SOLVATIXBufferHandlerStrategy()
            };

            AddComponent(BuffersObserver);

            // The typed model must already be set before this line, because CreateTrackViewModels
            // reads its Tracks.
            Tracks = new SafeObservableCollection<SOLVATIXTrackViewModel>(CreateTrackViewModels());

            // Tworzymy sobie polecenia.
            SendCloseRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendCloseRequest);
            SendOpenRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendOpenRequest);
            SendClearRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendClearRequest);
        }

        /// <summary>
        /// The Select is deferred, so every enumeration creates new view models. The constructor
        /// enumerates it once and keeps that result.
        /// </summary>
        private IEnumerable<SOLVATIXTrackViewModel> CreateTrackViewModels() 
            => _concreteConfObj.Tracks.Select(x => new SOLVATIXTrackViewModel(x) { ParentViewModel = this });

        #region Metody ITrackStateManager

        /// <summary>
        /// A set order is carried out as a close request. On success SetStatus becomes true; on
        /// failure it becomes null, not false.
        /// </summary>
        public async Task<bool> WriteSetOrderAsync(IStateSetable track)
        {
            // The track address is narrowed to a byte to serve as the track number.
            bool result = await SendCloseRequest((byte)track.Address);
            track.SetStatus = result ? true : (bool?)null;

            return result;
        }

        public async Task<bool> WriteClearOrderAsync(IStateSetable track)
        {
            var response = await SendClearRequest((byte)track.Address);
            // SetStatus is reset to null whatever the response was.
            track.SetStatus = null;

            return response;
        }
        #endregion

        #region Kontrolowanie wzbudzenia

        private async Task<bool> SendClearRequest(byte trackNum)
        {
            // If the model refuses writing, the method returns false without reporting anything.
            // The status error is raised only when the controller rejects the request.
            if (await _concreteConfObj.CanWrite())
            {
                if (await _excitementController.RequestClearAsync(trackNum))
                    return true;

                Reporter.StatusError(UserMessages.RelayStateChangeFailed);
                return false;
            }
            return false;
        }

        private async Task<bool> SendOpenRequest(byte trackNum)
        {
            // Same pattern as the clear request, but it calls the controller's open operation.
            if (await _concreteConfObj.CanWrite())
            {
                if (await _excitementController.RequestOpenAsync(trackNum))
                    return true;

                Reporter.StatusError(UserMessages.RelayStateChangeFailed);
                return false;
            }
            return false;
        }

        private async Task<bool> SendCloseRequest(byte trackNum)
        {
            // Same pattern as the clear request. WriteSetOrderAsync also goes through this method.
            if (await _concreteConfObj.CanWrite())
            {
                if (await _excitementController.RequestCloseAsync(trackNum))
                    return true;

                Reporter.StatusError(UserMessages.RelayStateChangeFailed);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Metoda resetująca stan wszystkich ścieżek.
        /// </summary>
        public void DisableAll()
        {
            // This only clears each track's BufferActive flag and sends no request to the device.
            foreach (var track in Tracks)
                track.BufferActive = false;
        }
        #endregion

        #region Metody IManager

        /// <summary>
        /// Metoda blokująca obsługę buforów.
        /// </summary>
        /// <param name="observersBlocked">Określa czy blokować.</param>
        public void ToggleBlockObservers(bool observersBlocked) 
        {
            foreach (var observer in this.GetComponents<IObserver>())
                observer.ToggleBlock(observersBlocked);

            // Recursing into child managers applies the same block state to the whole subtree
            // beneath this module.
            foreach (var manager in Children.OfType<IManager>())
                manager.ToggleBlockObservers(observersBlocked);
        }
        #endregion
    }
}
