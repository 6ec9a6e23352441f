using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MWE;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest
{
    /// <summary>
    /// Represents the state of track, on MWE it is track input and the corresponding relay on SOLVATIX
    /// </summary>
    public class TrackSignal : ObservableModel
    { 
        /// <summary>
        /// Input side of the pair; the relay side lives on the SOLVATIX module, so a signal always spans
        /// two modules.
        /// </summary>
        private TrackViewModel mweTrack;
        private Modules.SOLVATIX.TrackViewModel solvatixTrack;
        /// <summary>
        /// the state of the track in processing
        /// </summary>
        private TRACK_TEST_STATE state;
        public TrackViewModel MWETrack
        {
            get
            {
                return mweTrack;
            }

            set
            {
                SetProperty(ref mweTrack, value);
            }
        }
        public Modules.SOLVATIX.TrackViewModel SOLVATIXTrack
        {
            get
            {
                return solvatixTrack;
            }
            set
            {
                SetProperty(ref solvatixTrack, value);
            }
        }
        /// <summary>
        /// Raises change notification through SetProperty so bound views follow the test progress.
        /// </summary>
        public TRACK_TEST_STATE State
        {
            get
            {
                return state;
            }

            set
            {
                SetProperty(ref state, value);
            }
        }
        private string message;
        /// <summary>
        /// Free text shown next to the state, set by the test as each track is processed.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                SetProperty(ref message, value);
            }
        }

        public override string ToString()
        {
            // Formats as I<input module address>/Y<relay module address>, Tor <relay track
            // address>; both MWETrack and SOLVATIXTrack must be set or this throws.
            return $"I{MWETrack.ParentViewModel.ConfObj.Address}/Y{SOLVATIXTrack.ParentViewModel.ConfObj.Address}, Tor {SOLVATIXTrack.RepresentedTrack.Address}";
        }
    }
}
