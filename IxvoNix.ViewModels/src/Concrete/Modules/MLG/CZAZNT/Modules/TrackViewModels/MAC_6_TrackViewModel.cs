/*
 * Holds a MAC_6 track's measured value in units and its raw reading, plus a link to the owning
 * CZAZNT_MAC_6ViewModel. Each setter raises a change notification through SetProperty.
 * IRefreshableTrack sees the parent as a plain ModuleBaseViewModel and the model as a TrackBase.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels
{
    public class MAC_6_TrackViewModel : TrackViewModelBase<MAC_6_Track>, ITwoStateTrack, IRefreshableTrack
    {
        private float measuredValueUnits;
        /// <summary>
        /// Kept as a 16-bit signed short, so the raw value spans −32768 to 32767.
        /// </summary>
        private short measuredValueRaw;

        private CZAZNT_MAC_6ViewModel parentViewModel;

        public float MeasuredValueUnits
        {
            get => measuredValueUnits;
            set { SetProperty(ref measuredValueUnits, value); }
        }

        public short MeasuredValueRaw
        {
            get => measuredValueRaw;
            set { SetProperty(ref measuredValueRaw, value); }
        }

        public CZAZNT_MAC_6ViewModel ParentViewModel
        {
            get => parentViewModel;
            set { SetProperty(ref parentViewModel, value); }
        }

        /// <summary>
        /// Null until a parent is assigned.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;
        public MAC_6_TrackViewModel(MAC_6_Track trackModel) : base(trackModel)
        {
        }
    }
}
