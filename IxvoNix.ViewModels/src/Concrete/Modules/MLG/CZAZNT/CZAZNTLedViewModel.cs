/*
 * Holds the display state of a single LED: its current colour and whether it is flashing. Both
 * properties raise change notifications through SetProperty, and the LED model is fixed once at
 * construction.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT
{
    public class CZAZNTLedViewModel : ViewModelBase
    {
        public CZAZNT_COLOR CurrentColor
        {
            get => currentColor;
            set => SetProperty(ref currentColor, value);
        }

        public bool IsFlashing
        {
            get => isFlashing;
            set => SetProperty(ref isFlashing, value);
        }

        /// <summary>
        /// Set only in the constructor, so each view model stays bound to the same LED for its
        /// lifetime.
        /// </summary>
        public CZAZNTLed RepresentedLed { get; }

        private CZAZNT_COLOR currentColor;
        private bool isFlashing;

        public CZAZNTLedViewModel(CZAZNTLed led)
        {
            RepresentedLed = led;
        }
    }
}
