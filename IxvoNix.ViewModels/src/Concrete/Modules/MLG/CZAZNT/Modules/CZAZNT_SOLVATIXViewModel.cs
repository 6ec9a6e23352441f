/*
 * Presents one SOLVATIX module of a CZAZNT device by wrapping the configuration model's tracks in
 * view models and attaching a Modbus buffer observer with a SOLVATIX-specific strategy. It also
 * exposes commands that switch a track's output on or off. Each command takes a track address,
 * finds the matching track, works out its coil address and sends a single-coil write. That write
 * is sent only once the connection reports it can fetch and then write.
 */
using Common.Library;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Modules;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules
{
    public class CZAZNT_SOLVATIXViewModel : ModuleBaseViewModel, IManagesBuffers, IManager, ITrackStateManager
    {
        /// <summary>
        /// Base of the coil range; each module owns a block of 16 coils starting at
        /// BITS_START_ADDRESS + 16 × module address.
        /// </summary>
        private const int BITS_START_ADDRESS = 0x8200;

        private SafeObservableCollection<SOLVATIXTrackViewModel> tracks;
        public SafeObservableCollection<SOLVATIXTrackViewModel> Tracks
        {
            get => tracks;
            set { SetProperty(ref tracks, value); }
        }

        public ParameterizedAsyncRelayCommand<byte> SendSetCommand { get; }
        public ParameterizedAsyncRelayCommand<byte> SendUnsetCommand { get; }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        private readonly CZAZNT_SOLVATIX_Model _concreteConfObj;

        public CZAZNT_SOLVATIXViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // Is null if the configuration object is not a CZAZNT_SOLVATIX_Model, and
            // CreateTrackViewModels would then throw.
            _concreteConfObj = ConfObj as CZAZNT_SOLVATIX_Model;

            BuffersObserver = new ModbusBufferObserver(this)
            {
                Strategy = new CZAZNT_SOLVATIXBufferHandlerStrategy()
            };

            AddComponent(BuffersObserver);

            // Each track gets this view model as its parent, which is how a track's
            // IStateSetable.Manager resolves back to this instance.
            Tracks = new SafeObservableCollection<SOLVATIXTrackViewModel>(CreateTrackViewModels());

            SendSetCommand = new ParameterizedAsyncRelayCommand<byte>(SendSetOutput);
            SendUnsetCommand = new ParameterizedAsyncRelayCommand<byte>(SendUnsetOutput);
        }

        /// <summary>
        /// Returns a deferred LINQ query, so every enumeration would build fresh view models; it is
        /// enumerated once, in the constructor.
        /// </summary>
        private IEnumerable<SOLVATIXTrackViewModel> CreateTrackViewModels()
        {
            return _concreteConfObj.Tracks.Select(x => new SOLVATIXTrackViewModel(x)
            {
                ParentViewModel = this
            });
        }

        /// <summary>
        /// Builds a new array on each read, so callers get a snapshot that does not follow later
        /// changes to Tracks.
        /// </summary>
        IList<IStateSetable> ITrackStateManager.Tracks => Tracks.OfType<IStateSetable>().ToArray();
        int ITrackStateManager.Address => ConfObj.Address;

        /// <summary>
        /// Returns true only when the connection can fetch, can write, and the exchange accepts a
        /// non-null response; if fetching is unavailable a status error is reported, but a false
        /// CanWrite returns false silently.
        /// </summary>
        private async Task<bool> SendRequest(byte[] orderFrame)
        {
            if (await ConfObj.CanFetch())
            {
                if (await ConfObj.CanWrite())
                {
                    return await ConfObj.Connection.ExchangeWriteAsync(orderFrame, x => x != null);
                }
            }
            else Reporter.StatusError("Brak połączenia z urządzeniem");

            return false;
        }

        /// <summary>
        /// Only clears BufferActive on each track; nothing is sent to the device.
        /// </summary>
        public void DisableAll()
        {
            foreach (var track in Tracks)
            {
                track.BufferActive = false;
            }
        }

        /// <summary>
        /// Blocks or unblocks this view model's own observers, then passes the same flag to each
        /// child that is an IManager, so one call reaches the whole subtree.
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var observer in this.GetComponents<IObserver>())
            {
                observer.ToggleBlock(observersBlocked);
            }

            foreach (var component in Children)
            {
                if (component is IManager manager)
                {
                    manager.ToggleBlockObservers(observersBlocked);
                }
            }
        }

        /// <summary>
        /// trackNum is matched against the model's address, not the position in Tracks; First
        /// throws InvalidOperationException if no track has that address.
        /// </summary>
        private async Task SendUnsetOutput(byte trackNum)
        {
            await WriteClearOrderAsync(Tracks.First(x => ((TrackBase)x.RepresentedTrack).Address == trackNum));
        }

        private async Task SendSetOutput(byte trackNum)
        {
            await WriteSetOrderAsync(Tracks.First(x => ((TrackBase)x.RepresentedTrack).Address == trackNum));
        }

        public async Task<bool> WriteSetOrderAsync(IStateSetable track)
        {
            var address = ((ConfigurationObject)_concreteConfObj).Connection.DeviceInterfaceAddress;
            // Example: module address 2 and track address 3 give 0x8200 + 32 + 3 − 1 = 0x8222;
            // track addresses count from 1, so 1 to 16 fill the module's block.
            var startBitsAddress = BITS_START_ADDRESS + 16 * ((ConfigurationObject)_concreteConfObj).Address + track.Address - 1;
            var orderFrame = ModbusFrameFactory.CreateWriteSingleCoil(true, address, startBitsAddress);
            return await this.SendRequest(orderFrame);
        }

        public async Task<bool> WriteClearOrderAsync(IStateSetable track)
        {
            var address = ((ConfigurationObject)_concreteConfObj).Connection.DeviceInterfaceAddress;
            // Same coil address as WriteSetOrderAsync; only the written value, false, differs.
            var startBitsAddress = BITS_START_ADDRESS + 16 * ((ConfigurationObject)_concreteConfObj).Address + track.Address - 1;
            var orderFrame = ModbusFrameFactory.CreateWriteSingleCoil(false, address, startBitsAddress);
            return await this.SendRequest(orderFrame);
        }
    }
}
