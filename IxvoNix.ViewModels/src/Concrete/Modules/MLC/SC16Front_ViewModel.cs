/*
 * Front panel view model for a panel whose function buttons are eight empty slots followed by LED
 * test and LED clear buttons. Pressing one of these builds a 22-byte order frame with a single bit
 * set and sends it to the device, after checking that the device can be fetched and written. It
 * registers a buffer observer with the built-in front panel strategy, delegates disabling to the
 * LED display and passes observer blocking down to child managers.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class SC16Front_ViewModel : FrontPanelViewModel, IManagesBuffers, IManager
    {
        public BuffersController BuffersController { get; }

        public IBuffersObserver BuffersObserver { get; }

        public SC16Front_ViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {
            FunctionButtons = GetButtonLayout();
            BuffersObserver = new BufferObserver(this, 3);
            // Of the front panels here, only this one sets AskVirtual on its observer.
            BuffersObserver.AskVirtual = true;
            BuffersObserver.Strategy = new BuiltInFrontPanelBufferHandlerStrategy(0);
            AddComponent<IBuffersObserver>(BuffersObserver);
        }

        protected override System.Collections.Generic.List<DisplayFunctionButton> GetButtonLayout()
        {
            return new System.Collections.Generic.List<DisplayFunctionButton>
            {
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                DisplayFunctionButton.Empty,
                new DisplayFunctionButton(BUTTON_FUNCTION.TEST_LEDS, "Test LED", BUTTON_COLOR.GRAY, true),
                new DisplayFunctionButton(BUTTON_FUNCTION.CLEAR_LEDS, "Kasowanie LED", BUTTON_COLOR.BLUE, true),
            };
        }

        /// <summary>
        /// Returns silently when fetching is not possible, and reports a status error without
        /// sending when writing is not.
        /// </summary>
        protected override async Task ProceedWithFunctionRequest(DisplayFunctionButton functionButton)
        {
            if (!await ConfObj.CanFetch())
                return;

            if(await ConfObj.CanWrite())
            {
                byte[] msgContent = new byte[22];

                // TEST_LEDS passes bit 1 of byte 4 to SetBit and CLEAR_LEDS passes bit 0; any
                // other function leaves the payload all zeros.
                switch(functionButton.Function)
                {
                    case BUTTON_FUNCTION.TEST_LEDS:
                        BitUtils.SetBit(ref msgContent[4], 1);
                        break;

                    case BUTTON_FUNCTION.CLEAR_LEDS:
                        BitUtils.SetBit(ref msgContent[4], 0);
                        break;
                }

                // The payload is framed with the FRONT_BUTTONS_ORDER code and both remaining
                // arguments zero before sending.
                var msg = ConfObj.Connection.CreateFrame(msgContent, FRONT_BUTTONS_ORDER, 0, 0);
                await SendSimpleRequest(ConfObj, msg);
            }
            else
                Reporter.StatusError("Brak połączenia z urządzeniem");
        }

        public void DisableAll()
        {
            LEDDisplayVM.DisableAll();
        }

        /// <summary>
        /// Toggles IObsevers - on if true, off if false
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            // Own observers are toggled first, then the call recurses into each child IManager.
            foreach (var j in GetComponents<IObserver>())
            {
                j.ToggleBlock(observersBlocked);
            }

            foreach (var i in Children)
            {
                if (i is IManager)
                    (i as IManager).ToggleBlockObservers(observersBlocked);
            }
        }
    }
}
