/*
 * Holds three float readings for one MAN track, each raising change notification through
 * SetProperty, plus a link back to the owning MANViewModel.
 */
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MAN
{
    public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack, IRefreshableTrack
    {
        public float PrimaryValue
        {
            get { return primaryValue; }
            set { SetProperty(ref primaryValue, value); }
        }
        private float primaryValue;
        public float SecondaryValue
        {
            get { return secondaryValue; }
            set { SetProperty(ref secondaryValue, value); }
        }
        private float secondaryValue;
        public float RelativeValue
        {
            get { return relativeValue; }
            set { SetProperty(ref relativeValue, value); }
        }
        private float relativeValue;

        /// <summary>
        /// MANViewModel sets this in an object initializer when it builds each track.
        /// </summary>
        public MANViewModel ParentViewModel
        {
            get { return parentViewModel; }
            set { SetProperty(ref parentViewModel, value); }
        }
        private MANViewModel parentViewModel;

        /// <summary>
        /// Explicit implementations let IRefreshableTrack callers see the parent as
        /// ModuleBaseViewModel and the track as TrackBase, while the public members keep the
        /// concrete types.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;
        IxvoNix.Core.ConcreteModels.TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;

        public TrackViewModel(Track trackModel) : base(trackModel)
        {
        }
    }
}
