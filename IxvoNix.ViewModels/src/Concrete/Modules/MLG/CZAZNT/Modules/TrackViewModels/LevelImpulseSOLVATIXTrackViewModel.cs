using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels
{
    public class LevelImpulseSOLVATIXTrackViewModel : SOLVATIXTrackViewModel
    {
        /// <summary>
        /// Adds nothing to SOLVATIXTrackViewModel and only narrows the constructor to
        /// LevelImpulseSOLVATIXTrack models.
        /// </summary>
        public LevelImpulseSOLVATIXTrackViewModel(LevelImpulseSOLVATIXTrack trackModel) : base(trackModel)
        {
        }
    }
}
