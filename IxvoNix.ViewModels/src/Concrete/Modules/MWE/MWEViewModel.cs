/*
 * Runs an MWE module's view: it wraps every configured track in a plain TrackViewModel and sends
 * short, constant and clear orders as one-bit payload frames. Each sender picks CreateAsk or
 * CreateVirtualAsk from IsVirtual. A virtual frame's byte index counts the parent's MAI children
 * and this module's position among its MWE siblings. SendRequestAsync writes the frame only after
 * CanFetch and CanWrite both pass. WriteSetOrderAsync and WriteClearOrderAsync let the shared
 * track-state code drive orders and record SetStatus. GetStates and GetAddress expose per-track
 * buffer flags and the module address, and ToggleBlockObservers passes a block flag through
 * components and child managers.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MWE;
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
using static Common.Library.IEnumerableExtensions;
using static Common.Library.TALMERENUtils;

namespace IxvoNix.ViewModels.Concrete.Modules.MWE
{
	public class MWEViewModel : ModuleBaseViewModel, IManagesBuffers, IManagesTracks, ITrackStateManager
	{
		readonly MWE_Model _concreteConfObj;

		/// <summary>
		/// Holds track view models in the model's track order; GetStates returns entries in this
		/// same order.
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


		public BuffersController BuffersController
		{
			get;
		}


		public IBuffersObserver BuffersObserver
		{
			get;
		}



		/// <summary>
		/// A new array is built on each read, so the caller cannot change Tracks through it; any
		/// track that is not IStateSetable is left out.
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
		/// This constructor builds no model reference, tracks, observer or commands, so all of them
		/// stay null.
		/// </summary>
		public MWEViewModel()
		{
		}

		/// <summary>
		/// These are byte indexes in the order payload, one per order kind; virtual modules shift
		/// them by the MAI bytes and their own position.
		/// </summary>
		private const int SHORT_SIGNAL_POSITION = 1;

		private const int CONST_SIGNAL_POSITION = 2;

		private const int CLEAR_SIGNAL_POSITION = 3;


		public MWEViewModel(ConfigurationObject representedObj) : base(representedObj)
		{
			// This must come before the track list is built, because that reads
			// _concreteConfObj.Tracks; for any ConfObj that is not an MWE_Model the as cast yields
			// null.
			_concreteConfObj = ConfObj as MWE_Model;

			BuffersObserver = new BufferObserver(this, 2);
			BuffersObserver.Strategy = new MWEBufferHandlerStrategy();
			this.AddComponent(BuffersObserver);

			// Select is lazy; the List constructor enumerates it once here, so each track gets
			// exactly one view model.
			Tracks = new List<TrackViewModel>(CreateTrackViewModels());

			SendShortSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendShortSignalRequest);
			SendConstantSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendConstantSignalRequest);
			SendClearSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendClearSignalRequest);
		}


		/// <summary>
		/// Uses the constant-signal order as the set order; SetStatus becomes true on confirmation
		/// and null, not false, otherwise.
		/// </summary>
		public async Task<bool> WriteSetOrderAsync(IStateSetable track)
		{
			var conf = await SendConstantSignalRequest((byte) track.Address);

			track.SetStatus = conf ? (bool?) true : null;

			return conf;
		}

		/// <summary>
		/// SetStatus is cleared to null even when the order fails; only the returned bool tells the
		/// caller the outcome.
		/// </summary>
		public async Task<bool> WriteClearOrderAsync(IStateSetable track)
		{
			var conf = await SendClearSignalRequest((byte) track.Address);

			track.SetStatus = null;

			return conf;
		}

		private async Task<bool> SendShortSignalRequest(byte trackNum)
		{
			// The same track number maps to different bytes depending on IsVirtual, so the two
			// builders are not interchangeable.
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(SHORT_SIGNAL_POSITION, trackNum) : CreateAsk(SHORT_SIGNAL_POSITION, trackNum);
			return await SendRequestAsync(orderFrame);
		}

		private async Task<bool> SendConstantSignalRequest(byte trackNum)
		{		
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(CONST_SIGNAL_POSITION, trackNum) : CreateAsk(CONST_SIGNAL_POSITION, trackNum);
			return await SendRequestAsync(orderFrame);
		}

		private async Task<bool> SendClearSignalRequest(byte trackNum)
		{
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(CLEAR_SIGNAL_POSITION, trackNum) : CreateAsk(CLEAR_SIGNAL_POSITION, trackNum);
			return await SendRequestAsync(orderFrame);
		}



		/// <summary>
		/// Builds a zeroed payload of MaxFrameSize bytes with one bit set, at byte reqPos and bit
		/// trackNum - 1, so track 1 is bit 0. Example: clear (3) for track 2 sets bit 1 of byte 3.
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

			// MAI modules under the same parent take the leading bytes, two each, ahead of any MWE
			// byte.
			int allMAIBytes = BYTES_PER_MODULE * ConfObj.Parent.FindChildrenOfType<MAI_Model>().Count();

			// Only MWE siblings are counted here; allMAIBytes accounts for the MAI modules.
			int moduleOffsetByte = ConfObj.Parent.FindChildrenOfType<MWE_Model>().IndexOf(ConfObj); // MWE_model offset
			// allMAIBytes is already in bytes; only the index is doubled. Example: 1 MAI
			// (2), index 1, constant (2) gives 2+1*2+2+1 = 7.
			int bitPosition = allMAIBytes + moduleOffsetByte * BYTES_PER_MODULE + reqPos + 1;		// +1 - add offset from bytes

			var ask = new byte[ConfObj.MaxFrameSize];
			ToggleBit(ref ask[bitPosition], trackNum - 1, true);

			// A module built into the controller takes the built-in variant of the induce order.
			return ConfObj.Connection.CreateFrame(ask, ORDER_TYPE.INDUCE_BUILTIN);
		}

		/// <summary>
		/// When the device can be fetched but CanWrite fails, the result is false with no status
		/// message; only a failed CanFetch reports an error.
		/// </summary>
		private async Task<bool> SendRequestAsync(byte[] orderFrame)
		{
            if (await ConfObj.CanFetch())
            {
                if (await ConfObj.CanWrite())
                {
                    // The result is whatever ExchangeWriteAsync returns for this frame and
                    // IsConfirmationFrame.
                    var conf = await ConfObj.Connection.ExchangeWriteAsync(orderFrame, IsConfirmationFrame);
                    return conf;
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
           
            return false;
		}

		IEnumerable<TrackViewModel> CreateTrackViewModels()
		{
			// Tracks are not checked by type here; each one becomes a plain TrackViewModel with
			// this module as ParentViewModel.
			return _concreteConfObj.Tracks.Select(x => new TrackViewModel(x) { ParentViewModel = this });
		}

		/// <summary>
		/// Only buffering is switched off; the list of tracks stays as it is.
		/// </summary>
		public void DisableAll()
		{
			foreach(var track in Tracks)
			{
				track.BufferActive = false;
			}
		}

		/// <summary>
		/// Returns one entry per track, in list order, with its BufferActive value, so index i
		/// belongs to Tracks[i].
		/// </summary>
		public bool?[] GetStates()
		{
			return Tracks
				.Select(x => x.BufferActive)
				.ToArray();
		}

		/// <summary>
		/// Returns the same value as ITrackStateManager.Address.
		/// </summary>
		public int GetAddress()
		{
			return ConfObj.Address;
		}


		/// <summary>
		/// Blocks or unblocks this module's own observers first, then recurses into every child
		/// that is an IManager, which covers the whole subtree.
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
