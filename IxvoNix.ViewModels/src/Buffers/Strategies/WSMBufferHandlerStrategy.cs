/*
 * Sets BufferActive for tracks 0, 3 and 6 of a WSM module from the three low bits of one byte in
 * the buffer data; all other tracks keep their flags.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.WSM;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class WSMBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public int Offset = 1;
        public int PageOffset = 0;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as WSMViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < (PageOffset + 1))
            {
                // ignore
                return;
            }

            // Each bit is masked and tested above zero: a byte 0x05 sets tracks 0 and 6 active and
            // track 3 inactive.
            vm.Tracks[0].BufferActive = (data[PageOffset][Offset] & (1 << 0)) > 0;
            vm.Tracks[3].BufferActive = (data[PageOffset][Offset] & (1 << 1)) > 0;
            vm.Tracks[6].BufferActive = (data[PageOffset][Offset] & (1 << 2)) > 0;
        }
    }
}
