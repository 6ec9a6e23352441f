/*
 * Wraps a SOLVATIXTrack model as a track view model that also holds the manual excitement state of
 * its route. It is tied to its owning ZSZ_SOLVATIXViewModel and exposes that parent and its model
 * through the IRefreshableTrack interface.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules.Tracks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules
{
    public class SOLVATIXTrackViewModel : TrackViewModelBase<SOLVATIXTrack>, ITwoStateTrack, IRefreshableTrack
    {
        #region Pola i właściwości.

        /// <summary>
        /// Pole referencji modelu nadrzędnego.
        /// </summary>
        private ZSZ_SOLVATIXViewModel parentViewModel;

        /// <summary>
        /// Pole stanu wzbudzenia drogi manewrowej.
        /// </summary>
        private ZSZMWYExcitementState excitementState;

        /// <summary>
        /// Właściwość referencji modelu nadrzędnego.
        /// </summary>
        public new ZSZ_SOLVATIXViewModel ParentViewModel
        {
            // The `new` modifier hides the base ParentViewModel, so a value assigned through a
            // base-typed reference does not land in this field.
            get => parentViewModel;

            set => SetProperty(ref parentViewModel, value);
        }

        /// <summary>
        /// Właściwość stanu wzbudzenia drogi manewrowej.
        /// </summary>
        public ZSZMWYExcitementState ExcitementState
        {
            get => excitementState;

            set => SetProperty(ref excitementState, value);
        }
        #endregion

        /// <summary>
        /// Interface callers get the parent held in this class's own typed field, not the base one,
        /// so the parent must be set on this type.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;

        public SOLVATIXTrackViewModel(SOLVATIXTrack trackModel) : base(trackModel) { }
    }
}
