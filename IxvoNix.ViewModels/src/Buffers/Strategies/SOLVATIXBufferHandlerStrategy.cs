/*
 * Sets the BufferActive flags of a SOLVATIX module's first eight tracks from the bits of one byte,
 * by default byte 1 of the first buffer page.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class SOLVATIXBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public int offset = 1;
        public int pageOffset = 0;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as SOLVATIXViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < (pageOffset + 1))
            {
                return;
            }

            // No guard surrounds this read, so a page shorter than offset + 1 bytes throws out to
            // the caller instead of being ignored.
            BitArray recivedBuff = new BitArray(new byte[] { data[pageOffset][offset] });

            for (int i = 0; i < recivedBuff.Length; i++)
            {
                vm.Tracks[i].BufferActive = recivedBuff[i];
            }
        }
    }
}
