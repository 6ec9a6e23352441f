/*
 * Hands all pages to the view model's segment display, then copies the switch counts for the last
 * minute, hour and day from bytes 1 to 3 of the first page.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    public class AWZBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is AWZViewModel viewModel))
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            // Only one page is read here, so a single page is enough to proceed.
            if (data?.Count < 1)
            {
                return;
            }

            viewModel.SegmentDisplay.HandleData(data);
            viewModel.LastMinuteSwitches = data[0][1];
            viewModel.LastHourSwitches = data[0][2];
            viewModel.LastDaySwitches = data[0][3];
        }
    }
}
