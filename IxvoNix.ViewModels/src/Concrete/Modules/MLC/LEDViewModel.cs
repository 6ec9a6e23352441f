/*
 * Wraps one LED model together with the LED display view model that owns it, and exposes a
 * change-notifying BufferActive state for bindings.
 */
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class LEDViewModel : ViewModelBase
    {
        private LED_STATE bufferActive;

        public LED RepresentedLED { get; }

        public LEDDisplayViewModel ParentViewModel { get; }

        public LED_STATE BufferActive
        {
            get
            {
                return bufferActive;
            }
            set
            {
                SetProperty(ref bufferActive, value);
            }
        }

        /// <summary>
        /// Both references are stored as given; neither is checked for null.
        /// </summary>
        public LEDViewModel(LED ledModel, LEDDisplayViewModel parent)
        {
            RepresentedLED = ledModel;
            ParentViewModel = parent;
        }
    }
}
