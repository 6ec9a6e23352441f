using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using System.Collections.Generic;
using System.Threading;

namespace IxvoNix.ViewModels.Buffers
{
    /// <summary>
    /// Polls a module's buffers, counting faults and requests.
    /// </summary>
    public interface IObserver
    {
        bool Active { get; }
        int Faults { get; }
        bool IsFaulted { get; }
        bool IsObserving { get; }
        int Asks { get; set; }
        bool AskVirtual { get; set; }
        ConfigurationObject ConfObj { get; }
        ModuleBaseViewModel Parent { get; set; }

        /// <summary>
        /// Returns the buffers that were read, which are then passed to HandleData.
        /// </summary>
        List<byte[]> Observe(CancellationToken ct);
        void HandleData(List<byte[]> data);
        void Activate();
        void Deactivate();
        void Restart();

    }
}
