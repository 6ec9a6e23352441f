/*
 * Opens a device connection, fetches its logical tree and, when built for a client module,
 * reconciles the client's MLG configuration with the fetched device. Create picks the constructor;
 * with no client, the fetched tree is returned as is.
 */
using IxvoNix.Connect.Models;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.Core.Resolver;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Misc
{
    public class DeviceConnector
    {
        private readonly ModuleBaseViewModel _clientViewModel;

        private readonly MLGBase _clientConfObj;

        public static DeviceConnector Create(ModuleBaseViewModel client = null)
        {
            if (client is null)
            {
                return new DeviceConnector();
            }
            else
            {
                return new DeviceConnector(client);
            }
        }

        private DeviceConnector()
        {
        }

        private DeviceConnector(ModuleBaseViewModel client)
        {
            _clientViewModel = client ?? throw new ArgumentNullException(nameof(client));
            // A client whose ConfObj is not an MLGBase is rejected here, so _clientConfObj is set
            // whenever _clientViewModel is.
            _clientConfObj = client.ConfObj as MLGBase ?? throw new ArgumentException($"Invalid client type, confObj is not of type MLG");
        }

        public async Task<MLGBase> ConnectWith(DeviceConnection connection)
        {
            // Start is tried only when the connection reports it is not connected, and the call
            // throws if both checks fail.
            if (!await connection.IsConnected() && !await connection.Start())
                throw new ConnectionException($"Could not open connection in {nameof(DeviceConnector)}, connection: {connection}");

            var fetchedDevice = await Tasks.FetchLogicalTreeAsync(connection, CancellationToken.None);

            if (!(fetchedDevice is null))
            {
                // If the fetched device cannot fetch, its own connection is restarted once before
                // giving up.
                if (!await fetchedDevice.CanFetch() && !await fetchedDevice.Connection.Start())
                    throw new ConnectionException("Device connection failed while fetching logical tree, configuration will not be added to program");

                if (!(_clientViewModel is null))
                {
                    var resolver = ConfigurationResolverBank.Get(_clientConfObj.Type);

                    resolver.Verify(_clientConfObj, fetchedDevice);

                    // The resolver chosen by the client's type first verifies and then resolves; a
                    // result that is not an MLGBase becomes null and is returned as null.
                    fetchedDevice = await resolver.ResolveAsync(_clientConfObj, fetchedDevice) as MLGBase;

                    // The client's children are reset only after resolution has completed.
                    _clientViewModel.ResetChildren();
                }

                return fetchedDevice;
            }
            else
            {
                throw new ConnectionException("Logical tree fetching faulted, FetchLogicalTreeAsync returned null");
            }
        }
    }
}
