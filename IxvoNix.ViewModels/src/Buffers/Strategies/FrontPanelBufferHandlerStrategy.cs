/*
 * Turns the front panel's raw buffer pages into view-model state. A big-endian 16-bit mask at byte
 * 17 of the first page sets each function button to powered or not powered. A 24-byte LED section,
 * built from parts of both pages, is decoded into per-LED states and handed to the LED display.
 * The constructor's offset shifts which bit of each status byte belongs to LED 0, so subclasses
 * can reuse the decoder for other bit layouts.
 */
using Common.Library;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class FrontPanelBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        /// <summary>
        /// Shift added to the LED index before each bit test; with zero, LED 0 is bit 0 of each
        /// status byte.
        /// </summary>
        protected int _offset;

        public FrontPanelBufferHandlerStrategy(int offset = 0)
        {
            _offset = offset;
        }

        /// <summary>
        /// MLC presence bitmask parsing
        /// </summary>
        public virtual void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is FrontPanelViewModel viewModel))
            {
                return;
            }

            if (data?.Count < 2)
            {
                return;
            }

            var presences = data[0].ToUInt16(17, Endianness.BIG);
            // Button idx follows bit idx of the mask, so a mask of 0x0005 powers buttons 0 and 2
            // and leaves the rest unpowered.
            for (var idx = 0; idx < viewModel.FunctionButtons.Count; idx++)
            {
                viewModel.FunctionButtons[idx].State =
                    (presences & 1 << idx) > 0 ? Core.ConcreteModels.MLC.BUTTON_STATE.POWERED : Core.ConcreteModels.MLC.BUTTON_STATE.NOT_POWERED;
            }

            // Bytes 19 to 21 of page 0 and bytes 1 to 21 of page 1 join into one 24-byte array,
            // which is eight groups of three status bytes.
            var section1 = data[0].Skip(19).Take(3);
            var section2 = data[1].Skip(1).Take(21);
            var section = section1.Concat(section2).ToArray();

            // get group count
            var ledGorupCount = viewModel.LEDDisplayVM.LedGroups.Length;

            // get led count
            var ledCount = viewModel.LEDDisplayVM.LedGroups[0].LEDs.Length;

            var ledStates = ParseLedStates(section, ledGorupCount, ledCount);
            viewModel.LEDDisplayVM.ApplyLEDBufferData(ledStates);
        }

        // offset is used for parse led states
        // fp does not have standart 4 offset, it has 0 offset, cause of fp individuality
        protected LED_STATE[] ParseLedStates(byte[] flat, int groupsCount, int ledCount = 8)
        {
            // Each group gets eight slots whatever ledCount is, so group g always starts at index
            // g * 8.
            var ledStates = new LED_STATE[groupsCount * 8];

            for (var g = 0; g < groupsCount; g++)
            {
                for (var i = 0; i < ledCount; i++)
                {
                    if (i > 8)
                    {
                        break;
                    }

                    // Each group stores its bytes as fast, slow, steady, but steady is tested
                    // first. If a bit is set in several bytes, the result is ON, then FAST, then
                    // SLOW, and OFF only when none is set.
                    if (flat[g * 3 + 2].IsBitSet(i + _offset))
                    {
                        ledStates[g * 8 + i] = LED_STATE.ON;
                    }
                    else if (flat[g * 3 + 0].IsBitSet(i + _offset))
                    {
                        ledStates[g * 8 + i] = LED_STATE.FAST;
                    }
                    else if (flat[g * 3 + 1].IsBitSet(i + _offset))
                    {
                        ledStates[g * 8 + i] = LED_STATE.SLOW;
                    }
                    else
                    {
                        ledStates[g * 8 + i] = LED_STATE.OFF;
                    }
                }
            }
            return ledStates;
        }
    }
}
