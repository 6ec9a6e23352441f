/*
 * Holds the LEDs and LED groups of a CZAZSZ front-panel model as two properties stored through
 * SetProperty; neither collection is created here.
 */
using Common.Library;
using IxvoNix.Core;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{
    public class CZAZSZFront_Model : ConfigurationObject, IHasLEDs
    {
        private System.Collections.Generic.List<IxvoNix.Core.LED> leds;

        private SafeObservableCollection<IxvoNix.Core.LEDGroup> ledGroups;

        public System.Collections.Generic.List<IxvoNix.Core.LED> LEDs
        {
            get
            {
                return leds;
            }

            set
            {
                SetProperty(ref leds, value, "LEDs");
            }
        }

        /// <summary>
        /// A separate collection from LEDs; nothing here links a group to its LED entries.
        /// </summary>
        public SafeObservableCollection<IxvoNix.Core.LEDGroup> LEDGroups
        {
            get
            {
                return ledGroups;
            }

            set
            {
                SetProperty(ref ledGroups, value, "LEDGroups");
            }
        }
    }
}
