/*
 * Adapts an SC16 Track for display. It narrows ParentViewModel to SC16ViewModel and exposes the
 * parent and track through IRefreshableTrack's explicit members.
 */
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.SC16
{
    public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack, IRefreshableTrack
    {
        private SC16ViewModel parentViewModel;
        /// <summary>
        /// Declared with new, so it hides the base ParentViewModel. Code that holds the base type
        /// sees the base property, not this one.
        /// </summary>
        public new SC16ViewModel ParentViewModel
        {
            get => parentViewModel;
            set => SetProperty(ref parentViewModel, value);
        }

        /// <summary>
        /// Returns the SC16ViewModel-typed property, so interface callers get the same parent as
        /// callers of this class.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;
        Core.ConcreteModels.TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;

        public TrackViewModel(Track trackModel) : base(trackModel)
        {
        }
    }
}
