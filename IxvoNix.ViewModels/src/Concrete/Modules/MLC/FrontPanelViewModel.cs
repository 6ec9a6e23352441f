/*
 * Base view model for module front panels. It holds the LED display, the function button list and
 * a command that turns a pressed button into order frames sent over the configuration object's
 * connection. A press is checked for fetch and write access, encoded as one bit in a 22-byte
 * payload, wrapped with the front-buttons order, and sent either once or as a press followed by an
 * all-zero release. Subclasses change the layout and the encoding by overriding the two virtual
 * methods, and they reuse the two send helpers.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.DataIO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
        public class FrontPanelViewModel : Base.ModuleBaseViewModel
        {
            /// <summary>
            /// Order carrying pressed front buttons: the buttons are forced like module inputs, so
            /// the induce order is used (the sources name the order but give no code for it).
            /// </summary>
            protected const ORDER_TYPE FRONT_BUTTONS_ORDER = ORDER_TYPE.INDUCE;

            private LEDDisplayViewModel ledDisplayVM;
            public LEDDisplayViewModel LEDDisplayVM
            {
                get => ledDisplayVM;
                // Setting goes through SetProperty; subclasses such as the ASD panel assign it
                // again after the base constructor has run.
                set => SetProperty(ref ledDisplayVM, value);
            }
            /// <summary>
            /// This class leaves it null; each derived panel shown fills it from GetButtonLayout in
            /// its constructor.
            /// </summary>
            public List<DisplayFunctionButton> FunctionButtons { get; set; }
            public ParameterizedAsyncRelayCommand<DisplayFunctionButton> SendFunctionRequest { get; set; }


            public FrontPanelViewModel(ConfigurationObject representedObj) : base(representedObj)
            {
                // Throws ArgumentException when the configuration object is not an IHasLEDs
                // ConfigurationObject, because the cast yields null and LEDDisplayViewModel
                // rejects it.
                LEDDisplayVM = new LEDDisplayViewModel(representedObj as IHasLEDs);
                // The command is bound to the virtual method, so a subclass override changes what
                // every button does without rebinding the command.
                SendFunctionRequest = new ParameterizedAsyncRelayCommand<DisplayFunctionButton>(ProceedWithFunctionRequest);
            }

            protected virtual List<DisplayFunctionButton> GetButtonLayout() => new List<DisplayFunctionButton>()
            {
                new DisplayFunctionButton(BUTTON_FUNCTION.F1, "Przycisk funkcyjny 1"),
                new DisplayFunctionButton(BUTTON_FUNCTION.F2, "Przycisk funkcyjny 2"),
                new DisplayFunctionButton(BUTTON_FUNCTION.F3, "Przycisk funkcyjny 3"),
                new DisplayFunctionButton(BUTTON_FUNCTION.F4, "Przycisk funkcyjny 4"),
                new DisplayFunctionButton(BUTTON_FUNCTION.F5, "Przycisk funkcyjny 5"),
                new DisplayFunctionButton(BUTTON_FUNCTION.F6, "Przycisk funkcyjny 6"),
                new DisplayFunctionButton(BUTTON_FUNCTION.ON_OFF_ALARMS, "Wyłączenie/Włączenie alarmów"),
                new DisplayFunctionButton(BUTTON_FUNCTION.CLEAR_ALARMS, "Kasowanie alarmów", BUTTON_COLOR.RED),
                new DisplayFunctionButton(BUTTON_FUNCTION.TEST_LEDS, "Test LED"),
                new DisplayFunctionButton(BUTTON_FUNCTION.CLEAR_LEDS, "Kasowanie LED", BUTTON_COLOR.RED),
            };

            protected virtual async Task ProceedWithFunctionRequest(DisplayFunctionButton functionButton)
            {
                // The && awaits CanWrite only after CanFetch succeeds; if either check fails, no
                // frame is built and a status error is reported instead.
                if (await ConfObj.CanFetch() && await ConfObj.CanWrite())
                {
                    byte[] offOrderFrame;
                    byte[] data = new byte[22];

                    // Function-to-bit map: F1 to F6 take bits 0 to 5 of byte 4, alarm on/off takes
                    // bit 6, alarm clearing bit 7, LED test bit 0 of byte 5 and LED clearing bit
                    // 1. For example, F3 sets only bit 2 of data[4]; an unmatched function leaves
                    // the payload all zero.
                    switch (functionButton.Function)
                    {
                        case BUTTON_FUNCTION.F1:
                            BitUtils.SetBit(ref data[4], 0);
                            break;
                        case BUTTON_FUNCTION.F2:
                            BitUtils.SetBit(ref data[4], 1);
                            break;
                        case BUTTON_FUNCTION.F3:
                            BitUtils.SetBit(ref data[4], 2);
                            break;
                        case BUTTON_FUNCTION.F4:
                            BitUtils.SetBit(ref data[4], 3);
                            break;
                        case BUTTON_FUNCTION.F5:
                            BitUtils.SetBit(ref data[4], 4);
                            break;
                        case BUTTON_FUNCTION.F6:
                            BitUtils.SetBit(ref data[4], 5);
                            break;
                        case BUTTON_FUNCTION.ON_OFF_ALARMS:
                            BitUtils.SetBit(ref data[4], 6);
                            break;
                        case BUTTON_FUNCTION.CLEAR_ALARMS:
                            BitUtils.SetBit(ref data[4], 7);
                            break;
                        case BUTTON_FUNCTION.TEST_LEDS:
                            BitUtils.SetBit(ref data[5], 0);
                            break;
                        case BUTTON_FUNCTION.CLEAR_LEDS:
                            BitUtils.SetBit(ref data[5], 1);
                            break;
                    }


                    byte[] orderFrame = ConfObj.Connection.CreateFrame(data, FRONT_BUTTONS_ORDER, 0, 0);

                    // The split uses the enum's numeric value: functions numbered 5 or less go as
                    // a press frame followed by a release frame built from 22 zero bytes, and all
                    // others go as a single frame.
                    if ((int)functionButton.Function <= 5)
                    {
                        // toggle feature
                        offOrderFrame = ConfObj.Connection.CreateFrame(new byte[22], FRONT_BUTTONS_ORDER, 0, 0);
                        await SendToggableRequest(ConfObj, orderFrame, offOrderFrame);
                    }
                    else
                    {
                        await SendSimpleRequest(ConfObj, orderFrame);
                    }
                }
                else
                {
                    Reporter.StatusError("Brak połączenia z urządzeniem");
                }
            }

            protected async Task SendSimpleRequest(ConfigurationObject confObj, byte[] orderFrame)
            {
                // The callback passed to ExchangeWriteAsync blocks its thread for 50 ms on each
                // call and returns false.
                await confObj.Connection.ExchangeWriteAsync(orderFrame, (byte[] b) => { System.Threading.Thread.Sleep(50); return false; });
            }

            /// <summary>
            /// Used for sending function request for front panel buttons
            /// </summary>
            protected async Task SendToggableRequest(ConfigurationObject confObj, byte[] onOrderFrame, byte[] offOrderFrame)
            {
                // The release frame is sent only when the press exchange returns a non-null reply.
                // Both exchanges use a default token, which cannot be cancelled, so neither can be
                // aborted from here.
                if (await confObj.Connection.ExchangeReadAsync(onOrderFrame, REQUEST_TYPE.WRITE, new System.Threading.CancellationToken()) != null)
                {
                    // Holds the button for 2.5 s; the delay yields the calling thread for that
                    // whole time.
                    await Task.Delay(2500);
                    await confObj.Connection.ExchangeReadAsync(offOrderFrame, REQUEST_TYPE.WRITE, new System.Threading.CancellationToken());
                }
            }
        }
}
