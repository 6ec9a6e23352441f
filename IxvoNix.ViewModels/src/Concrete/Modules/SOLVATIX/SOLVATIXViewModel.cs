/*
 * Turns each configured SOLVATIX track into a view model and drives two order kinds, induce and
 * clear. Each sender chooses the physical or virtual byte layout from IsVirtual, builds the frame,
 * and passes it to SendRequest, which writes only after CanFetch and CanWrite both pass. The
 * shared track-state code uses WriteSetOrderAsync and WriteClearOrderAsync, which reuse these
 * senders and update the track's SetStatus. GetStates, GetAddress, DisableAll and
 * ToggleBlockObservers expose buffer flags and the module address, and pass blocking down to child
 * managers.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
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

namespace IxvoNix.ViewModels.Concrete.Modules.SOLVATIX
{
	/// <summary>
	/// View model for one SOLVATIX module: lists its tracks and sends set and clear orders, each as one
	/// bit in an otherwise all-zero frame.
	/// </summary>
	public class SOLVATIXViewModel : ModuleBaseViewModel, IManagesBuffers, IManagesTracks, ITrackStateManager
	{

		/// <summary>
		/// Holds track view models in the model's order; GetStates returns entries in this same
		/// order.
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


		readonly SOLVATIX_Model _concreteConfObj;

		public BuffersController BuffersController
		{
			get;
		}


		public IBuffersObserver BuffersObserver
		{
			get;
		}


		public ParameterizedAsyncRelayCommand<byte> SendInduceStateRequestCommand
		{
			get;
		}


		public ParameterizedAsyncRelayCommand<byte> SendClearSignalRequestCommand
		{
			get;
		}


		/// <summary>
		/// A new array is built on each read, so editing it leaves Tracks unchanged; any track that
		/// is not IStateSetable is left out.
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
		/// Only two order kinds exist here: induce uses byte 2 and clear uses byte 3, and no
		/// short-signal order is sent.
		/// </summary>
		private const int SEND_INDUCE_POSITION = 2;

		private const int SEND_CLEAR_POSITION = 3;

		public SOLVATIXViewModel(ConfigurationObject representedObj) : base(representedObj)
		{
			// The track list reads _concreteConfObj.Tracks, so this assignment must come first; a
			// ConfObj that is not a SOLVATIX_Model makes it null.
			_concreteConfObj = ConfObj as SOLVATIX_Model;

			BuffersObserver = new BufferObserver(this, 2);
			BuffersObserver.Strategy = new SOLVATIXBufferHandlerStrategy();
			this.AddComponent(BuffersObserver);

			// The List constructor enumerates the lazy Select once, so each track gets exactly one
			// view model.
			Tracks = new List<TrackViewModel>(CreateTrackViewModels());

			SendInduceStateRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendInduceStateRequest);
			SendClearSignalRequestCommand = new ParameterizedAsyncRelayCommand<byte>(SendClearSignalRequest);
		}


		/// <summary>
		/// The induce order acts as the set order; SetStatus becomes true when it is confirmed and
		/// null when it fails or cannot be sent.
		/// </summary>
		public async Task<bool> WriteSetOrderAsync(IStateSetable track)
		{
			var conf = await SendInduceStateRequest((byte) track.Address);

			track.SetStatus = conf ? (bool?) true : null;

			return conf;
		}

		/// <summary>
		/// SetStatus goes to null whatever happens; only the returned bool tells the caller whether
		/// the clear was confirmed.
		/// </summary>
		public async Task<bool> WriteClearOrderAsync(IStateSetable track)
		{
			var conf = await SendClearSignalRequest((byte) track.Address);

			track.SetStatus = null;

			return conf;
		}

		private async Task<bool> SendInduceStateRequest(byte trackNum)
		{
			// A physical module writes to byte reqPos itself, while a virtual module's byte moves
			// with its index among its siblings.
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(SEND_INDUCE_POSITION, trackNum) : CreateAsk(SEND_INDUCE_POSITION, trackNum);
			return await SendRequest(orderFrame);
		}

		private async Task<bool> SendClearSignalRequest(byte trackNum)
		{
			var orderFrame = ConfObj.IsVirtual ? CreateVirtualAsk(SEND_CLEAR_POSITION, trackNum) : CreateAsk(SEND_CLEAR_POSITION, trackNum);
			return await SendRequest(orderFrame);
		}

		/// <summary>
		/// Builds a zeroed payload of MaxFrameSize bytes with bit trackNum - 1 of byte reqPos set,
		/// so track numbers start at 1. Example: induce (2) for track 4 sets bit 3 of byte 2.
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

			// Index of this module among the parent's SOLVATIX children; -1 if it is not found, which
			// moves the byte position back by two.
			int moduleOffsetByte = ConfObj.Parent.FindChildrenOfType<SOLVATIX_Model>().IndexOf(ConfObj); // SOLVATIX_model offset
			int videStartingOffset = 2; // offset from the starting point (where inputs end)
			// The two start-offset terms cancel, so this is reqPos + 2 * index. Example: third SOLVATIX
			// (index 2), clear order (3) gives byte 7.
			int bitPosition = (videStartingOffset + BYTES_PER_MODULE * moduleOffsetByte) + (reqPos - videStartingOffset);

			var ask = new byte[ConfObj.MaxFrameSize];
			ToggleBit(ref ask[bitPosition], trackNum - 1, true);

			// A module built into the controller takes the built-in variant of the induce order, which
			// the shared controller handles.
			return ConfObj.Connection.CreateFrame(ask, ORDER_TYPE.INDUCE_BUILTIN);
		}


		/// <summary>
		/// When CanFetch succeeds but CanWrite does not, the result is false with no status
		/// message; only a failed CanFetch reports an error.
		/// </summary>
		private async Task<bool> SendRequest(byte[] orderFrame)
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

		/// <summary>
		/// No type check is made: every model track becomes a plain TrackViewModel whose
		/// ParentViewModel is this module.
		/// </summary>
		IEnumerable<TrackViewModel> CreateTrackViewModels()
		{
			return _concreteConfObj.Tracks.Select(x => new TrackViewModel(x) { ParentViewModel = this });
		}

		/// <summary>
		/// Switches off buffering on each track; the list itself is left unchanged.
		/// </summary>
		public void DisableAll()
		{
			foreach (var track in Tracks)
			{
				track.BufferActive = false;
			}
		}

		/// <summary>
		/// Returns one BufferActive value per track, in list order, so index i belongs to
		/// Tracks[i].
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
		/// The flag reaches this module's own observers first, then each child that is an IManager,
		/// which recurses the same way through the subtree.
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
