/*
 * Controls the outputs of a CZAZNT_MWE_Model module over Modbus and presents its tracks as view
 * models. The constructor attaches a buffer observer with the MWE handler strategy, builds one
 * track view model per model track, and creates set and unset commands that take a track address.
 * Those commands find the matching track and call WriteSetOrderAsync or WriteClearOrderAsync.
 * These compute a coil address and send a write-single-coil frame through SendRequest, which
 * checks the connection first. The same write methods are also reached through the
 * ITrackStateManager interface.
 */
using IxvoNix.Core;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules
{
    public class CZAZNT_MWEViewModel : ModuleBaseViewModel, IManagesBuffers, ITrackStateManager
    {
        #region Inicjalizacja

        public CZAZNT_MWEViewModel(IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
            // The cast gives null for any other model type, and both track creation and the write
            // methods would then throw, so ConfObj must be a CZAZNT_MWE_Model.
            _concreteConfObj = ConfObj as CZAZNT_MWE_Model;

            BuffersObserver = new ModbusBufferObserver(this);
            BuffersObserver.Strategy = new CZAZNT_MWEBufferHandlerStrategy();

            AddComponent(BuffersObserver);

            List<MemorySector> sectors = new List<MemorySector>();
            sectors.Add(new MemorySector(0x800, 0x81F, ModbusAccess.ReadWriteRegister)); //2048, 2079
            sectors.Add(new MemorySector(0x820, 0x83F, ModbusAccess.ReadWriteRegister)); //2080, 2111
            sectors.Add(new MemorySector(0x85C, 0x85F, ModbusAccess.ReadWriteRegister)); //2140, 2143
            
     

            this.Tracks = new List<MWETrackViewModel>(this.CreateTrackViewModels());

            this.SendSetCommand = new ParameterizedAsyncRelayCommand<byte>(SendSetInput);
            this.SendUnsetCommand = new ParameterizedAsyncRelayCommand<byte>(SendUnsetInput);
        }

        
        private IEnumerable<MWETrackViewModel> CreateTrackViewModels()
        {
            return _concreteConfObj.Tracks.Select(x => new MWETrackViewModel(x)
            {
                ParentViewModel = this
            });
        }

        #endregion
        #region Parameters

        private List<MWETrackViewModel> _tracks;
        public List<MWETrackViewModel> Tracks { get => _tracks; set => this.SetProperty(ref _tracks, value); }

        private CZAZNT_MWE_Model _concreteConfObj;

        #endregion
        #region Buffers

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        #endregion

        /// <summary>
        /// Returns true only when the device can be fetched from and written to and the exchange
        /// call succeeds, with a predicate that is true for any non-null value. When fetching is
        /// not possible, a status error is reported. When only the write check fails, it returns
        /// false with no report.
        /// </summary>
        async Task<bool> SendRequest(byte[] orderFrame)
        {
            if (await this.ConfObj.CanFetch())
            {
                if (await this.ConfObj.CanWrite())
                    return await this.ConfObj.Connection.ExchangeWriteAsync(orderFrame, (x) => x != null);
            }
            else
                Reporter.StatusError("Brak połączenia z urządzeniem");

            return false;
        }

        public void DisableAll()
        {
            foreach (var item in Tracks)
                item.BufferActive = false;
        }

        /// <summary>
        /// Applies the block flag to this module's observer components, then recurses into child
        /// modules that are IManager.
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var observer in this.GetComponents<IObserver>())
                observer.ToggleBlock(observersBlocked);

            foreach (var module in this.Children)
                if (module is IManager manager)
                    manager.ToggleBlockObservers(observersBlocked);
        }

        #region Publiczne metody MWE

        /// <summary>
        /// Base of the coil range. Each module address owns a block of 16 coils after it, one per
        /// track.
        /// </summary>
        private const int BITS_START_ADDRESS = 0x8200;

        public ParameterizedAsyncRelayCommand<byte> SendSetCommand { get; }

        public ParameterizedAsyncRelayCommand<byte> SendUnsetCommand { get; }

        /// <summary>
        /// First throws InvalidOperationException when no track has the given address, and the bool
        /// result of the write is discarded. The set handler below behaves the same way.
        /// </summary>
        private async Task SendUnsetInput(byte trackNum)
        {
            await this.WriteClearOrderAsync(this.Tracks.First(x => x.RepresentedTrack.Address == trackNum));
        }

        private async Task SendSetInput(byte trackNum)
        {
            await this.WriteSetOrderAsync(this.Tracks.First(x => x.RepresentedTrack.Address == trackNum)); 
        }

        /// <summary>
        /// Builds a new array on every read, holding only the tracks that implement IStateSetable.
        /// </summary>
        IList<IStateSetable> ITrackStateManager.Tracks => this.Tracks.OfType<IStateSetable>().ToArray();
        int ITrackStateManager.Address => this.ConfObj.Address;

        /// <summary>
        /// Metoda służąca do wysłania rozkazu do urządzenia w celu ustawienia stanu wyjścia
        /// </summary>
        /// <param name="track"> Tor do sterowania</param>
        public async Task<bool> WriteSetOrderAsync(IStateSetable track)
        {
            byte deviceInterfaceAddress = this._concreteConfObj.Connection.DeviceInterfaceAddress;
            // Track addresses are 1-based, so track 1 maps to offset 0 within the module's block.
            // For module address 2 and track 3: 0x8200 + 16*2 + 2 = 0x8222.
            int address = CZAZNT_MWEViewModel.BITS_START_ADDRESS + 16 *
                this._concreteConfObj.Address + (track.Address - 1);

            var orderFrame = ModbusFrameFactory.CreateWriteSingleCoil(true, deviceInterfaceAddress, address);
            return await this.SendRequest(orderFrame);
        }

        /// <summary>
        /// Metoda służąca do wysłania rozkazu do urządzenia w celu skasowania stanu wyjścia
        /// </summary>
        /// <param name="track"> Tor do sterowania</param>
        public async Task<bool> WriteClearOrderAsync(IStateSetable track)
        {
            byte deviceInterfaceAddress = this._concreteConfObj.Connection.DeviceInterfaceAddress;
            // Same coil address as in WriteSetOrderAsync; only the value written differs, false
            // here instead of true.
            int address = CZAZNT_MWEViewModel.BITS_START_ADDRESS + 16 *
                this._concreteConfObj.Address + (track.Address - 1);
            
            var orderFrame = ModbusFrameFactory.CreateWriteSingleCoil(false, deviceInterfaceAddress, address);
            return await this.SendRequest(orderFrame);
        }
        #endregion
    }
}
