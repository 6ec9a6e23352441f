/*
 * An MWE track exposed both to views and to shared track code. SetStatus has three states: true
 * after a confirmed set, and null after a clear or a failed set. ParentViewModel is set in the
 * object initializer when the module builds its tracks, so it is null before that. The explicit
 * members return the parent as the track manager and the represented track's address as the order
 * track number.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MWE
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


		private MWEViewModel parentViewModel;

		public MWEViewModel ParentViewModel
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
