/*
 * Sets or fetches the time of an MLGBase object asynchronously, each call returning whether it
 * succeeded.
 */
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.DataIO.Time
{
    public interface ITimeStrategy
    {
        Task<bool> SetTimeAsync(MLGBase obj, CancellationToken ct);
        Task<bool> FetchTimeAsync(MLGBase obj, CancellationToken ct);
    }
}
