/*
 * Groups tracks under one address and writes set or clear orders asynchronously for a single
 * track, each returning a bool result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Interfaces
{
    public interface ITrackStateManager
    {
        int Address { get; }
        IList<IStateSetable> Tracks { get; }

        Task<bool> WriteSetOrderAsync(IStateSetable track);
        Task<bool> WriteClearOrderAsync(IStateSetable track);
    }
}
