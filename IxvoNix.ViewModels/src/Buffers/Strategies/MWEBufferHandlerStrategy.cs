/*
 * Spreads the bits of one byte, taken from a chosen page and offset of the buffer data, over the
 * BufferActive flags of an MWE module's first eight tracks.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class MWEBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public int offset = 4;
        public int pageOffset = 0;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as MWEViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            // Returns when the page at pageOffset was not delivered; with pageOffset 2 that means
            // fewer than three pages.
            if (data?.Count < (pageOffset + 1))
            {
                return;
            }

            BitArray recivedBuff;

            try
            {
                recivedBuff = new BitArray(new byte[] { data[pageOffset][offset] });
            }
            catch
            {
                // ignore
                return;
            }

            // Bit 0 is the least significant bit, so a byte 0x81 marks tracks 0 and 7 active and
            // the other six inactive.
            for (int i = 0; i < recivedBuff.Length; i++)
            {
                vm.Tracks[i].BufferActive = recivedBuff[i];
            }
        }
    }
}
