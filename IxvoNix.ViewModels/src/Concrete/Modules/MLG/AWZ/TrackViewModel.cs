/*
 * Wraps an AWZ track model as a view-model track whose parent is typed as SC16ViewModel. That
 * parent reaches IRefreshableTrack callers as ModuleBaseViewModel through the explicit interface
 * members.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.AWZ
{
    /// <inheritdoc cref="ObservableObject" />
    /// <summary>
    ///     Model of track that represents track of model TrackBase.
    /// </summary>
    public class TrackViewModel : TrackViewModelBase<Core.ConcreteModels.MLG.AWZ.Track>, ITwoStateTrack, IRefreshableTrack
    {
        private SC16ViewModel parentViewModel;

        /// <summary>
        /// This hides the base ParentViewModel with new, so a reference of the base type sees the
        /// base property rather than this one.
        /// </summary>
        public new SC16ViewModel ParentViewModel
        {
            get => parentViewModel;
            set => SetProperty(ref parentViewModel, value);
        }

        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;
        TrackBase IRefreshableTrack.RepresentedTrack => this.RepresentedTrack;

        public TrackViewModel(Core.ConcreteModels.MLG.AWZ.Track trackModel) : base(trackModel)
        {}
    }
}
