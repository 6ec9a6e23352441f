/*
 * Writes all labels or all configuration of an object and returns success.
 */
using IxvoNix.Core.DataIO.Progress;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.Interfaces
{
    public interface IConfigurationWriter
    {
        Task<bool> WriteAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer);
        /// <summary>
        /// Both methods take the cancellation token before the observer, in the same order as the
        /// fetcher interface.
        /// </summary>
        Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver IProgressObserver);
    }
}
