/*
 * Runs an MPW module's view: it wraps each configured track in a view model and sends track orders
 * as one-bit payload frames over the module's connection. Each Send…Request method chooses the
 * payload layout from IsVirtual, builds the frame with CreateAsk or CreateVirtualAsk, and hands it
 * to SendRequest, which checks CanFetch and CanWrite before the exchange. The shared track-state
 * code calls WriteSetOrderAsync and WriteClearOrderAsync, which reuse those senders and record the
 * outcome in the track's SetStatus. ToggleBlockObservers passes a block flag down through
 * components and child managers.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Common.Library.BitUtils;
using static Common.Library.TALMERENUtils;
using static Common.Library.IEnumerableExtensions;

namespace IxvoNix.ViewModels.Concrete.Modules.MPW
{
	public class MPWViewModel : ModuleBaseViewModel, IManagesBuffers, ITrackStateManager
	{
		/// <summary>
		/// Holds track view models in the model's track order; the track's address, not its list
		/// position, picks the bit in an order.
		/// </summary>
		List<TrackViewModel> tracks;

		public List<TrackViewModel> Tracks
		{
			get
			{
				return tracks;
			}
			set
			{
				SetProperty(ref tracks, value);
			}
		}


		readonly MPW_Model _concreteConfObj;

		public BuffersController BuffersController
		{
			get;
		}


		public IBuffersObserver BuffersObserver
		{
			get;
		}


		public ParameterizedAsyncRelayCommand<byte> SendShortSignalRequestCommand
		{
			get;
		}


		public ParameterizedAsyncRelayCommand<byte> SendConstantSignalRequestCommand
		{
			get;
		}


		public ParameterizedAsyncRelayCommand<byte> SendClearSignalRequestCommand
		{
			get;
		}


		/// <summary>
		/// A new array is built on each read, so changing it does not change Tracks, and any track
		/// that is not IStateSetable is left out.
		/// </summary>
		IList<IStateSetable> ITrackStateManager.Tracks
		{
			get
			{
				return Tracks.OfType<IStateSetable>().ToArray();
			}
		}

		int ITrackStateManager.Address
		{
			get
			{
				return ConfObj.Address;
			}
		}



		/// <summary>
		/// These are byte indexes in the order payload, one per order kind; a virtual module shifts
		/// them by its position among its siblings.
		/// </summary>
		private const int SHORT_SIGNAL_POSITION = 1;

		private const int CONST_SIGNAL_POSITION = 2;

		private const int CLEAR_SIGNAL_POSITION = 3;

		public MPWViewModel(ConfigurationObject representedObj) : base(representedObj)
		{
			// This must run before the track list is built, because that reads
			// _concreteConfObj.Tracks; for a ConfObj of another type the as cast yields null and
			// that read fails.
			_concreteConfObj = ConfObj as MPW_Model;
		
            BuffersObserver = new BufferObserver(this, 2);
			BuffersObserver.Strategy = new MPWBufferHandlerStrategy();
			this.AddComponent(BuffersObserver);

			// The List constructor enumerates the iterator at once, so an unsupported track type
			// throws here, inside this constructor.
			Tracks = new List<TrackViewModel>(CreateTrackViewModels());

			SendShortSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendShortSignalRequest);
			SendConstantSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendConstantSignalRequest);
			SendClearSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>((c) => SendClearSignalRequest(c));
		}


		/// <summary>
		/// The set order is the constant-signal order; SetStatus becomes true on confirmation and
		/// null, not false, when the order is refused or cannot be sent.
		/// </summary>
		public async Task<bool> WriteSetOrderAsync(IStateSetable track)
		{
			var conf = await SendConstantSignalRequest((byte) track.Address);

			track.SetStatus = conf ? (bool?) true : null;

			return conf;
		}

		/// <summary>
		/// SetStatus is reset to null whatever the result; only the returned bool tells the caller
		/// whether the clear was confirmed.
		/// </summary>
		public async Task<bool> WriteClearOrderAsync(IStateSetable track)
		{
			var conf = await SendClearSignalRequest((byte) track.Address);

			track.SetStatus = null;

			return conf;
		}

		private async Task<bool> SendShortSignalRequest(byte trackNum)
		{
			// A virtual module's byte index also depends on its position among the parent's MPW
			// children, so the two builders give different frames for the same track.
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(SHORT_SIGNAL_POSITION, trackNum) : CreateAsk(SHORT_SIGNAL_POSITION, trackNum);
			return await SendRequest(orderFrame);
		}

		private async Task<bool> SendConstantSignalRequest(byte trackNum)
		{
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(CONST_SIGNAL_POSITION, trackNum) : CreateAsk(CONST_SIGNAL_POSITION, trackNum);
			return await SendRequest(orderFrame);
		}

		private async Task<bool> SendClearSignalRequest(byte trackNum)
		{
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(CLEAR_SIGNAL_POSITION, trackNum) : CreateAsk(CLEAR_SIGNAL_POSITION, trackNum);
			return await SendRequest(orderFrame);
		}

		/// <summary>
		/// Builds a zeroed payload of MaxFrameSize bytes with one bit set: byte reqPos, bit
		/// trackNum - 1, so track numbers start at 1. Example: constant signal (2) for track 3 sets
		/// bit 2 of byte 2.
		/// </summary>
		private byte[] CreateAsk(int reqPos, int trackNum)
		{
			var ask = new byte[ConfObj.MaxFrameSize];

			ToggleBit(ref ask[reqPos], trackNum - 1, true);

			return ConfObj.Connection.CreateFrame(ask, ORDER_TYPE.INDUCE);
		}

		private byte[] CreateVirtualAsk(int reqPos, int trackNum)
		{
			const int BYTES_PER_MODULE = 2;

			// Each earlier MPW under the same parent takes two bytes of the payload.
			int moduleOffsetByte = ConfObj.Parent.FindChildrenOfType<MPW_Model>().IndexOf(ConfObj); // MPW_model offset
			// Example: second MPW (index 1), short signal (1) gives byte 2 * 1 + 1 + 1 = 4.
			int bitPosition = BYTES_PER_MODULE * moduleOffsetByte + reqPos + 1;

			var ask = new byte[ConfObj.MaxFrameSize];
			ToggleBit(ref ask[bitPosition], trackNum - 1, true);

			return ConfObj.Connection.CreateFrame(ask, ORDER_TYPE.INDUCE_BUILTIN);
		}

		/// <summary>
		/// When CanFetch succeeds but CanWrite does not, this returns false with no status message;
		/// only a failed CanFetch reports an error.
		/// </summary>
		private async Task<bool> SendRequest(byte[] orderFrame)
		{
            if (await ConfObj.CanFetch())
            {
                if (await ConfObj.CanWrite())
                {
                    // The returned bool is whatever ExchangeWriteAsync gives for this frame and
                    // IsConfirmationFrame.
                    return await ConfObj.Connection.ExchangeWriteAsync(orderFrame, IsConfirmationFrame);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
            return false;
		}

		/// <summary>
		/// This iterator maps PowerTrack to PowerTrackViewModel and MeasurementTrack to
		/// MeasurementTrackViewModel, and each gets this as ParentViewModel, so the track's
		/// IStateSetable.Manager returns this module.
		/// </summary>
		IEnumerable<TrackViewModel> CreateTrackViewModels()
		{
			foreach (var track in _concreteConfObj.Tracks)
			{
				if (track is PowerTrack x)
				{
					yield return new PowerTrackViewModel(x) { ParentViewModel = this };
				}
				else if (track is MeasurementTrack y)
				{
					yield return new MeasurementTrackViewModel(y) { ParentViewModel = this };
				}
				else
				{
					// A single unsupported track aborts the iteration, and with it the
					// construction of the module view model.
					throw new InvalidCastException("MPW: Invalid track type, must be either MPW.MeasurementTrack or MPW.PowerTrack");
				}
			}
		}

		/// <summary>
		/// Only buffering is switched off; the tracks stay in the list.
		/// </summary>
		public void DisableAll()
		{
			foreach (var track in Tracks)
			{
				track.BufferActive = false;
			}
		}

		/// <summary>
		/// The flag goes to this module's own observers first, then to each child that is an
		/// IManager, which repeats the same steps, so one call covers the whole subtree.
		/// </summary>
		public void ToggleBlockObservers(bool observersBlocked)
		{
			foreach (var observer in this.GetComponents<IObserver>())
			{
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
