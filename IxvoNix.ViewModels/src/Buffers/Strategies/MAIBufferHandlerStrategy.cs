/*
 * Turns one status byte of an MAI module's buffer page into the BufferActive flags of its first
 * eight tracks, one bit per track.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class MAIBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public int offset = 4;
        public int pageOffset = 0;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as MAIViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < (pageOffset + 1))
            {
                return;
            }

            BitArray recivedBuff;

            // An offset or page index past the end of the data is swallowed here, leaving every
            // track unchanged for this read.
            try
            {
                recivedBuff = new BitArray(new byte[] { data[pageOffset][offset] });
            }
            catch
            {
                // ignore
                return;
            }

            // A one-byte BitArray has eight bits with bit 0 the least significant, so a byte 0x05
            // activates tracks 0 and 2; Tracks needs at least eight entries.
            for (int i = 0; i < recivedBuff.Length; i++)
            {
                vm.Tracks[i].BufferActive = recivedBuff[i];
            }
        }
    }
}
