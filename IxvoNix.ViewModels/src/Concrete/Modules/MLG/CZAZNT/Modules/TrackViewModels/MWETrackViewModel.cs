/*
 * Wraps an MWE track and exposes it as a two-state, refreshable track whose state can be set. Its
 * IStateSetable address comes from the model's TrackBase address, and its manager is the parent
 * view model.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels
{
    public class MWETrackViewModel : TrackViewModelBase<MWETrack>, ITwoStateTrack, IRefreshableTrack, IStateSetable
    {
        /// <summary>
        /// Nullable, so besides true and false the status can also be null.
        /// </summary>
        private bool? setStatus;
        private ModuleBaseViewModel parentViewModel;

        public bool? SetStatus
        {
            get => setStatus;
            set { SetProperty(ref setStatus, value); }
        }

        public ModuleBaseViewModel ParentViewModel
        {
            get => parentViewModel;
            set { SetProperty(ref parentViewModel, value); }
        }

        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;
        int IStateSetable.Address => ((TrackBase)RepresentedTrack).Address;
        /// <summary>
        /// Null when no parent is set or the parent does not implement ITrackStateManager.
        /// </summary>
        ITrackStateManager IStateSetable.Manager => ParentViewModel as ITrackStateManager;

        public MWETrackViewModel(MWETrack trackModel) : base(trackModel)
        {
        }
    }
}
