/*
 * Sets the buffer-active flag of each track of an MWE module from one 16-bit word on page 1,
 * chosen by the configured address; type mismatches return without changes.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.Modules
{
    public class CZAZNT_MWEBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is CZAZNT_MWEViewModel viewModel))
            {
                return;
            }

            if (!(viewModel.ConfObj is CZAZNT_MWE_Model configuration))
            {
                return;
            }

            // Each address owns one 16-bit word, so address 3 reads bytes 6 and 7. Track i follows
            // bit i of that word.
            var offset = configuration.Address * 2;
            var data0 = data[1].ToUInt16(offset);

            for (var i = 0; i < viewModel.Tracks.Count; i++)
            {
                viewModel.Tracks[i].BufferActive = data0.IsBitSet(i);
            }
        }
    }
}
