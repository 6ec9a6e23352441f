/*
 * Wraps an ATS3 track model as a view-model track whose parent is typed as ATS3ViewModel. The
 * explicit IRefreshableTrack members hand that parent and the represented track out under their
 * base types.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ATS3
{
    /// <inheritdoc cref="ObservableObject" />
    /// <summary>
    ///     Model of track that represents track of model TrackBase.
    /// </summary>
    public class TrackViewModel : TrackViewModelBase<Core.ConcreteModels.MLG.ATS3.Track>, ITwoStateTrack, IRefreshableTrack
    {
        private ATS3ViewModel parentViewModel;

        /// <summary>
        /// This hides the base property with new, so code holding the object through the base type
        /// reads the base ParentViewModel, not this field.
        /// </summary>
        public new ATS3ViewModel ParentViewModel
        {
            get => parentViewModel;
            set => SetProperty(ref parentViewModel, value);
        }

        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;
        TrackBase IRefreshableTrack.RepresentedTrack => this.RepresentedTrack;
        
        public TrackViewModel(Core.ConcreteModels.MLG.ATS3.Track trackModel) : base(trackModel)
        {
        }

    }
}
