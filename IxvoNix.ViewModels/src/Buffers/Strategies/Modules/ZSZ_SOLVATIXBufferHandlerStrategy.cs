/*
 * Derives each track's active flag and excitement state from two bytes of one buffer page: a
 * status byte at offset and a coercion byte eight bytes later. Both positions are public fields,
 * so callers can point the handler at another page or byte. A wrong view model type throws.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.Modules
{
    public class ZSZ_SOLVATIXBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public int pageOffset = 0;
        public int offset = 4;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if(!(client is ZSZ_SOLVATIXViewModel viewModel))
            {
                throw new ArgumentException("Invalid configuration object type.");
            }

            for (int i = 0; i < viewModel.Tracks.Count; i++)
            {
                // Track i reads bit i of both bytes; with the default fields these are bytes 4 and
                // 12 of page 0.
                var status = data[pageOffset][offset].IsBitSet(i);
                var coercion = data[pageOffset][offset + 8].IsBitSet(i);

                viewModel.Tracks[i].BufferActive = status;
                viewModel.Tracks[i].ExcitementState = ResolveState(status, coercion);
            }
        }

        /// <summary>
        /// A coerced track is manual open when its status bit is clear and manual close when it is
        /// set. Without coercion the status is ignored and the state is neutral.
        /// </summary>
        private ZSZMWYExcitementState ResolveState(bool state, bool coerced)
        {
            if (coerced)
            {
                return state == false ? ZSZMWYExcitementState.ManualOpen : ZSZMWYExcitementState.ManualClose;
            }

            return ZSZMWYExcitementState.Neutral;
        }
    }
}
