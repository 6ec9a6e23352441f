/*
 * Strategy that processes a batch of byte-array buffers for a given module view model.
 */
using IxvoNix.ViewModels.Base;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Interfaces
{
    public interface IBufferDataHandlerStrategy
    {
        void HandleData(List<byte[]> data, ModuleBaseViewModel client);
    }
}
