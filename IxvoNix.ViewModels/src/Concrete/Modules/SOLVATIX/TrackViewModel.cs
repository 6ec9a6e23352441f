/*
 * Holds a SOLVATIX track's state for views and for shared code. SetStatus is true only after a
 * confirmed induce order, and null after a clear or a failed induce. The module assigns
 * ParentViewModel in an object initializer, so it is null right after construction. The explicit
 * members return that parent as the manager, so IStateSetable.Manager and
 * IRefreshableTrack.ParentViewModel both give the same module. They also return the represented
 * track's address, which becomes the bit number in orders.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.SOLVATIX
{
	/// <summary>
	/// Track of an SOLVATIX module; the explicit interface members let the shared buffer and state code
	/// reach it.
	/// </summary>
	public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack, IStateSetable
	{
		bool? setStatus;

		public bool? SetStatus
		{
			get
			{
				return setStatus;
			}
			set
			{
				SetProperty(ref setStatus, value);
			}
		}

		private SOLVATIXViewModel parentViewModel;

		public SOLVATIXViewModel ParentViewModel
		{
			get
			{
				return parentViewModel;
			}
			set
			{
				SetProperty(ref parentViewModel, value);
			}
		}

		ModuleBaseViewModel IRefreshableTrack.ParentViewModel
		{
			get
			{
				return ParentViewModel;
			}
		}

		TrackBase IRefreshableTrack.RepresentedTrack
		{
			get
			{
				return RepresentedTrack;
			}
		}


		int IStateSetable.Address
		{
			get
			{
				return RepresentedTrack.Address;
			}
		}

		ITrackStateManager IStateSetable.Manager
		{
			get
			{
				return ParentViewModel;
			}
		}



		public TrackViewModel(Track trackModel) : base(trackModel)
		{
		}
	}
}
