/*
 * Builds an MLGBase tree from a device connection asynchronously, taking a cancellation token and
 * a progress reporter.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.StatusReporter.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.Interfaces
{
    public interface ILogicalTreeFetcherStrategy
    {
        Task<MLGBase> FetchLogicalTreeAsync(DeviceConnection conn, CancellationToken ct, IProgressReporter reporter);
    }
}
