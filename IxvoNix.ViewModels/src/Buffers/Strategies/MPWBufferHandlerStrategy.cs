/*
 * Sets each MPW track's BufferActive flag from the matching bit of one byte in the first buffer
 * page, at the public offset that defaults to 4.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MPW;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class MPWBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public int offset = 4;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as MPWViewModel;

            if(vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if(data?.Count < 1)
            {
                return;
            }

            BitArray b = new BitArray(new byte[] { data[0][offset] });

            vm.Tracks[0].BufferActive = b[0];
            vm.Tracks[1].BufferActive = b[1];

            // Bit i drives track i, so the track count must stay between two and eight, the number
            // of bits in one byte.
            for (int i = 2; i < vm.Tracks.Count; i++)
            {
                vm.Tracks[i].BufferActive = b[i];
            }
        }
    }
}
