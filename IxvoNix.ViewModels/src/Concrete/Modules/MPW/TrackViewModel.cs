/*
 * An MPW track exposed both to views and to shared track code. SetStatus has three states: true
 * after a confirmed set order, and null after a clear or a failed set. ParentViewModel is assigned
 * in the object initializer when the module builds its tracks, so it is null until then. The
 * explicit members hand that parent on as the track manager, and they give the represented track's
 * address as the track number used in orders.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MPW
{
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


		private MPWViewModel parentViewModel;

		public MPWViewModel ParentViewModel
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
