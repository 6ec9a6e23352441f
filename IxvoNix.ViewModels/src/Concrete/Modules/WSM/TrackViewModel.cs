/*
 * Wraps a WSM track model so it can refer back to its owning WSMViewModel, and exposes that parent
 * and the model through IRefreshableTrack.
 */
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.WSM
{
    public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack, IRefreshableTrack
    {
        private WSMViewModel parentViewModel;
        public WSMViewModel ParentViewModel
        {
            get { return parentViewModel; }
            set { SetProperty(ref parentViewModel, value); }
        }

        #region Explicit interface implementation
        /// <summary>
        /// These explicit members return the parent as ModuleBaseViewModel and the track as
        /// TrackBase, so code that holds only the interface works with base types.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;
        IxvoNix.Core.ConcreteModels.TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;
        #endregion

        public TrackViewModel(Track trackModel) : base(trackModel)
        {
        }
    }
}
