/*
 * Front panel view model for an ATS3 module with a built-in panel. It requires an ATS3Front_Model,
 * shows only the two LED buttons, and watches the values buffer through a built-in front-panel
 * strategy whose offset depends on whether the model has an LCD. Button presses reuse the base
 * connection checks and frame building, but they set different bits and are always sent as one
 * frame, never as a press-and-release pair.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class ATS3Front_ViewModel : FrontPanelViewModel, IManagesBuffers
    {
        private readonly ATS3Front_Model _concreteObj;

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public ATS3Front_ViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // The base constructor, including its LED display setup, has already run before this
            // check; a null or differently typed object ends construction with ArgumentException.
            _concreteObj = representedObj as ATS3Front_Model ?? throw new System.ArgumentException("Invalid configuration object type in ATS3Front_ViewModel");

            FunctionButtons = GetButtonLayout();


            BuffersObserver = new BufferObserver(this, (int)DataBufferTypes.BufferC_Values);
            BuffersObserver.AskVirtual = true;
            // The offset is picked once here from HasLcd; changing HasLcd later does not move the
            // observer to the other offset.
            BuffersObserver.Strategy = new BuiltInFrontPanelBufferHandlerStrategy(offset: _concreteObj.HasLcd ? (int)BufferObserver.ATS3FrontOffset.Wihth_LCD : (int)BufferObserver.ATS3FrontOffset.Wihthout_LCD);

            this.AddComponent(BuffersObserver);
        }

        /// <summary>
        /// The eight Empty slots keep Test LED and LED clearing in the ninth and tenth positions,
        /// where the base layout also puts them.
        /// </summary>
        protected override List<DisplayFunctionButton> GetButtonLayout() => new List<DisplayFunctionButton>()
        {
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            DisplayFunctionButton.Empty,
            new DisplayFunctionButton(BUTTON_FUNCTION.TEST_LEDS, "Test LED"),
            new DisplayFunctionButton(BUTTON_FUNCTION.CLEAR_LEDS, "Kasowanie LED", BUTTON_COLOR.RED),
        };

        protected override async Task ProceedWithFunctionRequest(DisplayFunctionButton functionButton)
        {
            if (await ConfObj.CanFetch() && await ConfObj.CanWrite())
            {
                // Only byte 4 is used: TEST_LEDS sets bit 1 and CLEAR_LEDS sets bit 0, unlike the
                // base class, which uses byte 5. Any other function leaves all 22 bytes zero, and
                // that frame is still sent.
                byte[] data = new byte[22];

                switch (functionButton.Function)
                {
                    case BUTTON_FUNCTION.TEST_LEDS:
                        BitUtils.SetBit(ref data[4], 1);
                        break;
                    case BUTTON_FUNCTION.CLEAR_LEDS:
                        BitUtils.SetBit(ref data[4], 0);
                        break;
                }

                byte[] orderFrame = ConfObj.Connection.CreateFrame(data, FRONT_BUTTONS_ORDER, 0, 0);
                await SendSimpleRequest(ConfObj, orderFrame);
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }

        public void DisableAll() => LEDDisplayVM.DisableAll();

        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (IObserver component in GetComponents<IObserver>())
                component.ToggleBlock(observersBlocked);

            foreach (var child in Children)
                if (child is IManager child_mgr)
                    child_mgr.ToggleBlockObservers(observersBlocked);
        }
    }
}
