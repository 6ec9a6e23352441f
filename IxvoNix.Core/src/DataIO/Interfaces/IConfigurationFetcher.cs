/*
 * Fetches either all labels or all configuration of an object as byte blocks, taking a
 * cancellation token and a progress observer.
 */
using IxvoNix.Core.DataIO.Progress;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.Interfaces
{
    public interface IConfigurationFetcher
    {
        Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer);
        Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer);
    }
}
