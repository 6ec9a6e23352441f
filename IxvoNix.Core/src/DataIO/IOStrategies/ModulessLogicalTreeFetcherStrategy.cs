using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.StatusReporter.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    /// <summary>
    ///     Basic logical tree fetching for plain devices (just returns device and sets it connection)
    /// </summary>
    /// <seealso
    ///     cref="IxvoNix.Core.DataIO.Interfaces.ILogicalTreeFetcherStrategy" />
    public class ModulessLogicalTreeFetcherStrategy : IxvoNix.Core.DataIO.Interfaces.ILogicalTreeFetcherStrategy
    {
        /// <summary>
        /// Fetches the logical tree of a device
        /// </summary>
        /// <param name="targetConnection">The target connection.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <param name="reporter">The progress reporter.</param>
        /// <returns></returns>
        public async Task<IxvoNix.Core.ConcreteModels.MLG.MLGBase> FetchLogicalTreeAsync(
            IxvoNix.Core.DataIO.Connection.DeviceConnection targetConnection, CancellationToken ct,
            IProgressReporter reporter)
        {
            var realDeviceID = WorldWindowToRealDeviceMap.GetDeviceRealId(targetConnection.DeviceTypeID);

            // A positive real ID selects the mapped device; otherwise the raw device type ID is
            // used directly.
            var device = realDeviceID > 0 
                ? ConfigurationObjectDatabase.GetDevice(realDeviceID) 
                : ConfigurationObjectDatabase.GetDevice((int)targetConnection.DeviceTypeID);

            // The device is bound to the connection as it comes from the database, with no child
            // modules fetched.
            device.ChangeConnection(targetConnection);

            return await Task.FromResult(device);
        }
    }
}
