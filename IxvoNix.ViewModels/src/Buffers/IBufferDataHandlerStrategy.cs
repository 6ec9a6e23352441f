/*
 * A contract for turning a list of fetched byte frames into state on a module view model.
 */
using IxvoNix.ViewModels.Base;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers
{
    public interface IBufferDataHandlerStrategy
    {
        void HandleData(List<byte[]> data, ModuleBaseViewModel client);
    }
}
