/*
 * Builds configuration through a client, with the overload chosen by the client type: a Modbus
 * fetcher yields byte blocks and a Modbus writer yields a success flag. The offline variants do
 * the same without a set number or a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.Interfaces
{
    public interface IDataConstructor
    {
        /// <summary>
        /// setNum appears only in the online overloads; the offline ones take none.
        /// </summary>
        Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct);
        Task<bool> ConstructConfiguration(IModbusConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct);

        bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client, ConfigurationObject obj);
        List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client, ConfigurationObject obj);
    }
}
