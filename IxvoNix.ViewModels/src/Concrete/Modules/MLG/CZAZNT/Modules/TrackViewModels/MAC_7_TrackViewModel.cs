/*
 * Holds a MAC_7 track's measured value in units and its raw reading, plus a link to the owning
 * CZAZNT_MAC_7ViewModel. Each setter raises a change notification through SetProperty.
 * IRefreshableTrack sees the parent as a ModuleBaseViewModel and the model as a TrackBase.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels
{
    public class MAC_7_TrackViewModel : TrackViewModelBase<MAC_7_Track>, ITwoStateTrack, IRefreshableTrack
    {
        private float measuredValueUnits;
        /// <summary>
        /// Unlike the MAC_6 track, the raw value here is a float, not a short.
        /// </summary>
        private float measuredValueRaw;

        private CZAZNT_MAC_7ViewModel parentViewModel;

        public float MeasuredValueUnits
        {
            get => measuredValueUnits;
            set { SetProperty(ref measuredValueUnits, value); }
        }

        public float MeasuredValueRaw
        {
            get => measuredValueRaw;
            set { SetProperty(ref measuredValueRaw, value); }
        }

        public CZAZNT_MAC_7ViewModel ParentViewModel
        {
            get => parentViewModel;
            set { SetProperty(ref parentViewModel, value); }
        }

        /// <summary>
        /// Null until a parent is assigned.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;
        public MAC_7_TrackViewModel(MAC_7_Track trackModel) : base(trackModel)
        {
        }
    }
}
