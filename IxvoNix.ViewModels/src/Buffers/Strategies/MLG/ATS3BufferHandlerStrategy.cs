/*
 * Reads one status byte at index 13 of the second page and sets the buffer-active flag of the
 * first two tracks from its bits; any other view model type throws.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    public class ATS3BufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        private readonly int offset = 13;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is ATS3ViewModel viewModel))
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < 2)
            {
                return;
            }

            // BitArray numbers bits from the least significant, so track 0 follows bit 2 and track
            // 1 follows bit 1.
            var bitmask = new BitArray(new byte[] { data[1][offset] });
            viewModel.Tracks[0].BufferActive = bitmask[2];
            viewModel.Tracks[1].BufferActive = bitmask[1];
        }
    }
}
