/*
 * A contract for something that returns byte frames from ObserveAsync for a configuration object
 * and takes them back in HandleData. It can be toggled active or blocked, restarted, and queried
 * through state flags.
 */
using IxvoNix.Core;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Buffers
{
    public interface IObserver
    {
        bool IsActive { get; }
        bool IsBlocked { get; }
        bool IsFaulted { get; }
        bool IsObserving { get; }
        ConfigurationObject ConfObj { get; }

        Task<List<byte[]>> ObserveAsync(CancellationToken ct);
        void HandleData(List<byte[]> data);
        void ToggleActive(bool isActive);
        void ToggleBlock(bool isBlocked);
        void Restart();

    }
}
