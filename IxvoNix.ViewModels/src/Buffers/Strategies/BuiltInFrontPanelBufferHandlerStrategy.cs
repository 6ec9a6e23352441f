/*
 * Maps the LED bytes of a built-in front panel's first buffer page onto its LED display, sizing
 * the grid from the panel's own LED groups.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class BuiltInFrontPanelBufferHandlerStrategy : FrontPanelBufferHandlerStrategy, IBufferDataHandlerStrategy
    {
        public BuiltInFrontPanelBufferHandlerStrategy(int offset = 0) : base(0) // 0 is arbitrary and should not be used
        {
            _offset = offset;
        }

        public override void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            // A client of another type is ignored here rather than rejected with an exception.
            if (!(client is FrontPanelViewModel frontPanelVM))
            {
                return;
            }

            if (data.Count < 1)
            {
                return;
            }

            // Bytes 5 to 10 of page 0 carry the LED states; Skip and Take never throw, so a page
            // shorter than 11 bytes simply yields fewer than six bytes.
            byte[] ledBytes = data[0].Skip(5).Take(6).ToArray(); //shortcut here for built in front panels

            int ledColumns = frontPanelVM.LEDDisplayVM.LedGroups.Length;
            int ledsInColumn = frontPanelVM.LEDDisplayVM.LedGroups[0].LEDs.Length;

            var ledStates = ParseLedStates(ledBytes, ledColumns, ledsInColumn);
            frontPanelVM.LEDDisplayVM.ApplyLEDBufferData(ledStates);
        }
    }
}
