/*
 * Copies the leading bytes of an MGA module's first buffer page into its BufferValues, one byte
 * per slot in the same order.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MGA;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class MGABufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as MGAViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < 1)
            {
                return;
            }

            // The slot count, not the page length, sets how many bytes are read, so page 0 must
            // hold at least BufferValues.Count bytes.
            for (int i = 0; i < vm.BufferValues.Count; i++)
            {
                vm.BufferValues[i] = data[0][i];
            }
        }
    }
}
