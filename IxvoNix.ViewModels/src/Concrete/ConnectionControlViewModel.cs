/*
 * Connects to a device, either as a new device or as a new connection for an existing top-level
 * module. Requests open a ConnectionProviderViewModel through ChangeViewModelRequest, which calls
 * back into HandleNewConnectionCreated; ConnectWith reuses a stored connection directly. The
 * connection is started and pinged, then DeviceConnector resolves the device configuration. The
 * outcome is signalled through events and reflected in the recent-connections list kept in
 * Properties.
 */
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Base;
using IxvoNix.Core.DataIO.Connection;
using System;
using static IxvoNix.Core.Settings;
using IxvoNix.ViewModels.Misc;
using IxvoNix.Core;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Delegates;
using System.Linq;
using IxvoNix.Core.DataIO.IOTasks;
using System.Threading;
using IxvoNix.Core.Resolver;

namespace IxvoNix.ViewModels.Concrete
{
    public class ConnectionControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Caps the recent-connections list. The newest entry is inserted at the front, and the
        /// list is trimmed to this length.
        /// </summary>
        private const int LAST_CONNECTIONS_TO_KEEP = 5;

        public ParameterizedRelayCommand<ModuleBaseViewModel> ChangeConnectionCommand { get; set; }
        public event EventHandler<ConfigurationObject> NewDeviceConfigurationFetched = delegate { };
        public event EventHandler<ViewModelBase> ChangeViewModelRequest = delegate { };
        public event EventHandler<ModuleBaseViewModel> ChangeSelectedRequest = delegate { };
        public event EventHandler<ResolverModuleInfo[]> ConfigurationIncompatibleError = delegate { };

        /// <summary>
        /// Set only while a connection change is in progress; cleared in the finally block, and
        /// when a new device is connected instead. While it is null, a successful connect is
        /// treated as a new device.
        /// </summary>
        private ModuleBaseViewModel _connectionChangeTarget = null;

        public ConnectionControlViewModel ()
        {
            ChangeConnectionCommand = new ParameterizedRelayCommand<ModuleBaseViewModel> (ConnectionActionRequest);
        }

        /// <summary>
        /// Always treated as a new device. The work runs on the thread pool and its bool result is
        /// discarded, so failures show only through Reporter.
        /// </summary>
        public void ConnectWith (DeviceConnection deviceConnectionFromLastConnections)
        {
            _connectionChangeTarget = null;
            Task.Run (async () => await HandleNewConnectionCreated (deviceConnectionFromLastConnections));
        }

        /// <summary>
        /// A null target starts the new-device flow; any other target changes the connection of its
        /// hierarchy top.
        /// </summary>
        private void ConnectionActionRequest (ModuleBaseViewModel connectionChangeTarget)
        {
            if (connectionChangeTarget == null)
            {
                CreateConnection ();
                return;
            }

            ChangeConnection (connectionChangeTarget);
        }

        private void CreateConnection ()
        {
            _connectionChangeTarget = null;
            ConnectionProviderViewModel connectionProvider = new ConnectionProviderViewModel (HandleNewConnectionCreated);
            ChangeViewModelRequest (this, connectionProvider);
        }

        /// <summary>
        /// Works on the hierarchy top and closes its current connection, if any, before the
        /// provider opens. The target is stored before the view change is requested, so the connect
        /// path can tell a change from a new device.
        /// </summary>
        private void ChangeConnection (ModuleBaseViewModel e)
        {
            ModuleBaseViewModel target = e.GetHierarchyTop ();

            target.ConfObj.Connection?.Close ();
            ConnectionProviderViewModel connectionProvider = new ConnectionProviderViewModel (HandleNewConnectionCreated, target);

            _connectionChangeTarget = target;
            ChangeViewModelRequest (this, connectionProvider);
        }

        /// <summary>
        /// If the given connection reports that it is not connected, the factory builds a fresh one
        /// from it. A failed Start or a missing ping ends with false and removes the matching entry
        /// from the recent list; only the ping failure closes the connection first.
        /// </summary>
        private async Task<bool> HandleNewConnectionCreated (DeviceConnection createdConnection)
        {
            Reporter.Status (APPLICATION_STATUS.BUSY, "Łączenie z urządzeniem...");

            if (!await createdConnection.IsConnected ())
            {
                createdConnection = DeviceConnectionFactory.Create (createdConnection);
            }
            if (!await createdConnection.Start ())
            {
                Reporter.StatusError ("Nie udało się połączyć z urządzeniem");
                RemoveFromLastConnectionList (createdConnection);
                return false;
            }

            bool pingReceived = await Tasks.PingAsync (createdConnection, CancellationToken.None);
            if (!pingReceived)
            {
                Reporter.StatusError ("Nie otrzymano odpowiedzi z urządzenia");
                await createdConnection.Close ();
                RemoveFromLastConnectionList (createdConnection);
                return false;
            }

            return await TryToConnectWithDeviceAndResolveConfiguration(createdConnection);
        }

        /// <summary>
        /// SignalDeviceConnected runs inside the try, before the finally clears
        /// _connectionChangeTarget, so it can still tell a change from a new device. Only
        /// ConnectionException and ResolverException are turned into false; other exceptions
        /// propagate after the finally has run. The connection is added to the recent list only on
        /// success.
        /// </summary>
        private async Task<bool> TryToConnectWithDeviceAndResolveConfiguration (DeviceConnection createdConnection)
        {
            try
            {
                var connectionTask = DeviceConnector.Create(_connectionChangeTarget).ConnectWith(createdConnection);

                var device = await connectionTask;

                if (_connectionChangeTarget != null)
                {
                    _connectionChangeTarget.SortChildren();
                }

                SignalDeviceConnected(device);
                AddToLastConnectionsList(createdConnection);

                return true;
            }
            catch (IxvoNix.Connect.Models.ConnectionException e)
            {
                Reporter.LogError(e.Message, null);
                Reporter.StatusError("Brak połączenia z urządzeniem");
                return false;
            }
            catch (ResolverException e)
            {
                Reporter.LogError(e.Message, null);
                Reporter.StatusError("Konfiguracje programu oraz urządzenia nie są zgodne");

                // Passes the incompatible modules carried by the exception on to subscribers.
                ConfigurationIncompatibleError(this, e.Modules);
                return false;
            }
            finally
            {
                _connectionChangeTarget = null;
            }
        }

        /// <summary>
        /// A new device is published with its fetched configuration, while a connection change
        /// tells subscribers to select the changed module.
        /// </summary>
        private void SignalDeviceConnected (ConfigurationObject device)
        {
            if (_connectionChangeTarget == null)
            {
                NewDeviceConfigurationFetched (this, device);
                return;
            }

            ChangeSelectedRequest (this, _connectionChangeTarget);
        }

        /// <summary>
        /// Matching uses DeviceConnectionComparer rather than reference equality. Saving runs on
        /// the thread pool and is not awaited.
        /// </summary>
        private void RemoveFromLastConnectionList (DeviceConnection connection)
        {
            if (connection != null && Properties.LastConnections.Contains (connection, DeviceConnectionComparer.Default))
            {
                Properties.LastConnections = Properties.LastConnections.Where (x => !DeviceConnectionComparer.Default.Equals (connection, x)).ToList ();
                Task.Run (Settings.SaveAsync);
            }
        }

        /// <summary>
        /// Existing entries are neither duplicated nor moved to the front. Example: with five
        /// stored entries, a new one is inserted at index 0, making six, and Take keeps the first
        /// five, dropping the oldest at the end. Saving runs on the thread pool and is not awaited.
        /// </summary>
        private void AddToLastConnectionsList (DeviceConnection connection)
        {
            if (connection != null && !Properties.LastConnections.Contains (connection, DeviceConnectionComparer.Default))
            {
                var toAdd = Properties.LastConnections.ToList ();
                toAdd.Insert (0, connection);
                Properties.LastConnections = toAdd.Take (LAST_CONNECTIONS_TO_KEEP).ToList ();
                Task.Run (Settings.SaveAsync);
            }
        }
    }
}
