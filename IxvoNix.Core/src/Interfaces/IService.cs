/*
 * Declares five asynchronous hooks. Each takes a configuration object and a cancellation token and
 * returns a Task. The interface does not enforce any order in which they are called.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IService
    {
        Task Reset(ConfigurationObject confObj, CancellationToken ct);
        Task PreFetch(ConfigurationObject confObj, CancellationToken ct);
        Task PostFetch(ConfigurationObject confObj, CancellationToken ct);
        Task PreWrite(ConfigurationObject confObj, CancellationToken ct);
        Task PostWrite(ConfigurationObject confObj, CancellationToken ct);
    }
}
