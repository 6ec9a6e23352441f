/*
 * Reads or writes information for an MLGBase object asynchronously, with a cancellation token.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.Interfaces
{
    public interface IInfoStrategy
    {
        Task FetchAsync(MLGBase obj, CancellationToken ct);
        Task WriteAsync(MLGBase obj, CancellationToken ct);
    }
}
