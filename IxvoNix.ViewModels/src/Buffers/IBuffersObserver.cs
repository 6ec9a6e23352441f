/*
 * Observer component with a replaceable data-handling strategy, plus the Asks count and AskVirtual
 * flag for implementers.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Buffers
{
    public interface IBuffersObserver : IObserver, IComponent
    {
        IBufferDataHandlerStrategy Strategy { get; set; }
        int Asks { get; set; }
        bool AskVirtual { get; set; }
    }
}
