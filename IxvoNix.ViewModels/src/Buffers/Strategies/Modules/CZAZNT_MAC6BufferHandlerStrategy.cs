/*
 * Fills each track of a MAC-6 module with its raw reading and its converted value. The configured
 * address locates the module's slice of pages 2 and 3, and mismatched types are ignored without an
 * error.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.Modules
{
    public class CZAZNT_MAC6BufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is CZAZNT_MAC_6ViewModel viewModel))
            {
                return;
            }

            if (!(viewModel.ConfObj is CZAZNT_MAC_6_Model configuration))
            {
                return;
            }

            // Each address owns four 16-bit raw values, which is 8 bytes on page 2, plus four
            // 4-byte floats on page 3 at twice that offset. Address 2 starts at byte 16 on page 2
            // and byte 32 on page 3.
            var offset = configuration.Address * 2 * 4;
            for (int i = 0; i < viewModel.Tracks.Count; i++)
            {
                // The two bytes are swapped so the raw value reads big-endian on a little-endian
                // host; any nonzero reading then marks the track active.
                viewModel.Tracks[i].MeasuredValueRaw = BitConverter.ToInt16(new byte[] { data[2][offset + i * 2 + 1], data[2][offset + i * 2] }, 0);
                viewModel.Tracks[i].MeasuredValueUnits = Translator.ToFloat(data[3], offset * 2 + i * 4);
                viewModel.Tracks[i].BufferActive = (viewModel.Tracks[i].MeasuredValueRaw != 0);
            }
        }
    }
}
