/*
 * Backs a device connection dialog: it loads serial and Ethernet settings from application
 * settings, keeps the serial port list current, scans one connection for devices and hands the
 * picked device to a callback. SearchPortCommand toggles a scan. When idle it validates and saves
 * the settings, opens a fresh connection and awaits Tasks.ScanForDevice, whose progress reports
 * feed SearchProgress and AvailableDevices. When a scan is running, it cancels that scan.
 * ConnectToDeviceCommand passes SelectedDevice to the callback and can stop a running scan without
 * closing its connection. The search state (token source, target connection, counter and cancel
 * flag) lives in fields set by OnSearchBegin and cleared by OnSearchEnded.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Structs;
using IxvoNix.Core;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Concrete.Other;
using IxvoNix.ViewModels.Delegates;
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete
{
    public class ConnectionProviderViewModel : ViewModelBase
    {
        private SafeObservableCollection<string> portNames;
        /// <summary>
        /// Replaced as a whole, not edited in place, each time the system port list is re-read, so
        /// bindings receive a new collection.
        /// </summary>
        public SafeObservableCollection<string> PortNames
        {
            get => portNames;
            set => SetProperty(ref portNames, value);
        }

        private string selectedPort;
        public string SelectedPort
        {
            get => selectedPort;
            set => SetProperty(ref selectedPort, value);
        }

        private SafeObservableCollection<DeviceConnection> availableDevices;
        public SafeObservableCollection<DeviceConnection> AvailableDevices
        {
            get => availableDevices;
            set => SetProperty(ref availableDevices, value);
        }

        private PROTOCOL_TYPE selectedProtocol;
        public PROTOCOL_TYPE SelectedProtocol
        {
            get => selectedProtocol;
            set => SetProperty(ref selectedProtocol, value);
        }

        private MEDIUM_TYPE selectedMedium;
        public MEDIUM_TYPE SelectedMedium
        {
            get => selectedMedium;
            set => SetProperty(ref selectedMedium, value);
        }

        /// <summary>
        /// Only written back to settings by SaveSettings; the serial and Ethernet info objects take
        /// their timeout from settings when they are created.
        /// </summary>
        private int timeoutValue;
        public int TimeoutValue
        {
            get => timeoutValue;
            set => SetProperty(ref timeoutValue, value);
        }

        private bool fetchConfigurationOnConnection;
        public bool FetchConfigurationOnConnection
        {
            get => fetchConfigurationOnConnection;
            set => SetProperty(ref fetchConfigurationOnConnection, value);
        }

        private EthernetConnectionInfo ethernetConnectionSettings;
        public EthernetConnectionInfo EthernetConnectionSettings
        {
            get => ethernetConnectionSettings;
            set => SetProperty(ref ethernetConnectionSettings, value);
        }

        private SerialConnectionInfoAdapter serialConnectionSettings;
        public SerialConnectionInfoAdapter SerialConnectionSettings
        {
            get => serialConnectionSettings;
            set => SetProperty(ref serialConnectionSettings, value);
        }

        /// <summary>
        /// Percentage from 0 to 100 computed in SearchProgressChanged; it is reset to 0 when a
        /// search begins and when it ends.
        /// </summary>
        private double searchProgress;
        public double SearchProgress
        {
            get => searchProgress;
            set => SetProperty(ref searchProgress, value);
        }

        /// <summary>
        /// Set to each newly found matching device during a scan and read by ChooseConnection; null
        /// means there is nothing to connect to.
        /// </summary>
        private DeviceConnection selectedDevice;
        public DeviceConnection SelectedDevice
        {
            get => selectedDevice;
            set => SetProperty(ref selectedDevice, value);
        }

        private bool isSearching;
        public bool IsSearching
        {
            get => isSearching;
            set => SetProperty(ref isSearching, value);
        }

        private SafeObservableCollection<DeviceConnection> lastConnnectionsCollection;
        /// <summary>
        /// A device whose callback reports failure is removed from this collection by
        /// ChooseConnection.
        /// </summary>
        public SafeObservableCollection<DeviceConnection> LastConnnectionsCollection
        {
            get => lastConnnectionsCollection;
            set => SetProperty(ref lastConnnectionsCollection, value);
        }

        /// <summary>
        /// The same command starts a scan or, if one is running, cancels it.
        /// </summary>
        public AsyncRelayCommand SearchPortCommand { get; private set; }

        public AsyncRelayCommand ConnectToDeviceCommand { get; private set; }

        /// <summary>
        /// Order matters: settings are read first, and the port list must be filled before the
        /// saved port name is checked against it.
        /// </summary>
        public ConnectionProviderViewModel(ConnectionEstablishedHandler callback, ModuleBaseViewModel clientViewModel = null) : base()
        {
            //
            // Provide callback for connection established event
            // and link client if passed so connection will be
            // verified ResolvedID == _client.ID
            //
            _callback = callback;
            _clientViewModel = clientViewModel;
            // _client stays null without a client view model, which turns off device-type
            // filtering both here and in SearchProgressChanged.
            _client = clientViewModel?.ConfObj;
            // Progress<T> captures the current synchronization context here, so ProgressChanged
            // handlers are posted through the constructing thread's context when one exists.
            _searchProgress = new Progress<DeviceConnection>();

            //
            // Last connections, filtered by the client's device type if a client is linked
            //

            LastConnnectionsCollection = new SafeObservableCollection<DeviceConnection>(clientViewModel != null ?
                                                                                        Settings.Properties.LastConnections.Where(x => x.DeviceTypeID == _client.ID) :
                                                                                        Settings.Properties.LastConnections);
            //
            // Initialize values loaded from application settings
            //

            FetchConfigurationOnConnection = Settings.Properties.AutoFetchEnabled;
            SelectedMedium = Settings.Properties.MediumType;
            SelectedProtocol = Settings.Properties.ProtocolType;
            TimeoutValue = Settings.Properties.Timeout;

            //
            // Serial info settings are loaded from application settings, then the
            // available ports are checked and the selected port is corrected if missing
            //

            SerialConnectionSettings = CreateSerialInfoFromSettings();
            StartWatchingSystemPortsChanges();
            // Fills PortNames; without it the Contains check below would run on a null collection.
            UpdateAvailablePorts();

            if (!PortNames.Contains(SerialConnectionSettings.PortName))
            {
                // Example: saved port COM3 with COM1 and COM4 present falls back to COM4; with no
                // ports the name becomes empty, and ValidateSerialSettings then refuses to search.
                SerialConnectionSettings.PortName = PortNames.LastOrDefault() ?? string.Empty;
            }

            //
            // Ethernet info is loaded from application settings, like serial info
            //

            EthernetConnectionSettings = CreateEthernetInfoFromSettings();

            //
            // Set commands
            //

            SearchPortCommand = new AsyncRelayCommand(StartSearchPortForDevices);
            ConnectToDeviceCommand = new AsyncRelayCommand(ChooseConnection);

            AvailableDevices = new SafeObservableCollection<DeviceConnection>();
        }

        /// <summary>
        /// Medium keeps EM_SERIALPORT if that was saved, otherwise it is SERIALPORT even when the
        /// saved medium is ETHERNET; integer settings are cast to the BITRATE and DATA_BITS enums,
        /// and SaveSettings casts them back.
        /// </summary>
        private SerialConnectionInfoAdapter CreateSerialInfoFromSettings() => new SerialConnectionInfoAdapter()
        {
            Medium = Settings.Properties.MediumType == MEDIUM_TYPE.EM_SERIALPORT ? MEDIUM_TYPE.EM_SERIALPORT : MEDIUM_TYPE.SERIALPORT,
            Timeout = Settings.Properties.Timeout,
            PortName = Settings.Properties.SerialPort,
            BaudRate = (BITRATE)Settings.Properties.BitRate,
            DataBits = (DATA_BITS)Settings.Properties.DataBits,
            Parity = Settings.Properties.Parity,
            StopBits = Settings.Properties.StopBits
        };

        /// <summary>
        /// Timeout here and in the serial info is a snapshot of the setting taken at construction.
        /// </summary>
        private EthernetConnectionInfo CreateEthernetInfoFromSettings() => new EthernetConnectionInfo()
        {
            Medium = MEDIUM_TYPE.ETHERNET,
            Timeout = Settings.Properties.Timeout,
            Address = Settings.Properties.DestinationIPAddress,
            Port = Settings.Properties.DestinationPort
        };

        private void SaveSettings()
        {
            //
            // Save settings to file before establishing a conenction even
            // fails, this way invalid data can be corrected
            //

            Settings.Properties.ProtocolType = SelectedProtocol;
            Settings.Properties.MediumType = SelectedMedium;
            Settings.Properties.Timeout = TimeoutValue;
            Settings.Properties.AutoFetchEnabled = FetchConfigurationOnConnection;

            Settings.Properties.SerialPort = SerialConnectionSettings.PortName;
            Settings.Properties.BitRate = (int)SerialConnectionSettings.BaudRate;
            Settings.Properties.DataBits = (int)SerialConnectionSettings.DataBits;
            Settings.Properties.Parity = SerialConnectionSettings.Parity;
            Settings.Properties.StopBits = SerialConnectionSettings.StopBits;

            Settings.Properties.DestinationIPAddress = EthernetConnectionSettings.Address;
            Settings.Properties.DestinationPort = EthernetConnectionSettings.Port;

            // Writing to disk starts on the thread pool and is not awaited, so this method returns
            // before the file is written and an exception from SaveAsync is not seen here.
            Task.Run(Settings.SaveAsync);
        }

        /// <summary>
        /// Registers two WMI watchers on Win32_DeviceChangeEvent, one for device arrival (EventType
        /// 2) and one for removal (EventType 3); any device change, not only a serial port,
        /// re-reads the port list.
        /// </summary>
        private void StartWatchingSystemPortsChanges()
        {
            //
            // API doc: https://docs.microsoft.com/en-us/windows/win32/wmisdk/example-detecting-insertion-removal-of-usb-memory-device
            // Very simple and efficient implementation that uses a connection to WMI as seen in example:
            // https://docs.microsoft.com/en-us/windows/win32/wmisdk/example-receiving-event-notification
            // WMI exists on Windows only; elsewhere the port list is read once and not watched.
            //
            if (!OperatingSystem.IsWindows())
                return;
            
            //
            // Start watching for port addition
            //

            _insertionWatcher = new ManagementEventWatcher();
            WqlEventQuery addQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            _insertionWatcher.EventArrived += new EventArrivedEventHandler(UpdatePorts);
            _insertionWatcher.Query = addQuery;
            _insertionWatcher.Start();

            //
            // Start watching for port removal
            //

            _removalWatcher = new ManagementEventWatcher();
            WqlEventQuery remQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            _removalWatcher.EventArrived += new EventArrivedEventHandler(UpdatePorts);
            _removalWatcher.Query = remQuery;
            _removalWatcher.Start();
        }

        /// <summary>
        /// Stops and disposes both watchers; the null checks cover non-Windows, where none were
        /// created. It is called only after a successful connection in ChooseConnection.
        /// </summary>
        private void StopWatchingSystemPortsChanges()
        {
            _insertionWatcher?.Stop();
            _removalWatcher?.Stop();
            _insertionWatcher?.Dispose();
            _removalWatcher?.Dispose();
        }

        private void UpdatePorts(object sender, EventArrivedEventArgs e) => UpdateAvailablePorts();

        /// <summary>
        /// Replaces the whole PortNames collection with the names SerialPort.GetPortNames currently
        /// returns.
        /// </summary>
        private void UpdateAvailablePorts() => PortNames = new SafeObservableCollection<string>(System.IO.Ports.SerialPort.GetPortNames().ToList());

        /// <summary>
        /// When idle, runs a full scan; when a search is already running, a second invocation
        /// cancels it as unsuccessful and closes its connection.
        /// </summary>
        private async Task StartSearchPortForDevices()
        {
            if (!IsSearching)
            {
                //
                // Check that input for the connection is valid
                //

                if (!ValidateConnectionSettings())
                {
                    return;
                }

                //
                // Save settings and establish a connection
                //

                SaveSettings();

                // Results of the previous scan are dropped before the new one begins.
                AvailableDevices.Clear();

                // Creates the connection and token source used below, so they must exist before
                // Start and ScanForDevice are called.
                OnSearchBegin();

                try
                {
                    //
                    // Open the connection for search, if connection fails exit function
                    //

                    if (!await _searchTargetConnection.Start())
                    {
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.FailedToOpenConnection);
                    }
                    else
                    {
                        // Each progress report from the scan is handled by SearchProgressChanged;
                        // cancellation of the token is handled by the OperationCanceledException
                        // catch below.
                        await Tasks.ScanForDevice(_searchTargetConnection, _searchProgress, _searchCancellationTokenSource.Token);
                        Reporter.Log(LOG_ENTRY_TYPE.INFO, "Scan for device task, all addresses searched");
                        Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ScanOperationFinished);
                    }
                }
                catch (OperationCanceledException)
                {
                    // False when ChooseConnection cancelled the scan in order to connect, so
                    // picking a device shows no error.
                    if (_logSearchCancelledError)
                    {
                        Reporter.StatusError(UserMessages.ScanOperationCancelled);
                    }
                }
                catch (Exception ex)
                {
                    Reporter.StatusError(UserMessages.ScanOperationFailed);
                    Reporter.LogError("Scan for device task, exception", ex);
                }

                // Runs after both catch blocks, so the search state is always reset unless
                // OnSearchBegin itself throws.
                // A device picked during the scan goes on over this connection (its clone shares
                // it), so the connection is closed only when no device was picked.
                var searchConnection = _searchTargetConnection;
                // Example: ChooseConnection calls CancelSearch(true), so the token is cancelled
                // and the flag is false; devicePicked is then true and the connection stays open.
                // A failed Start or a finished scan leaves the token uncancelled, so the
                // connection is closed.
                var devicePicked = _searchCancellationTokenSource.IsCancellationRequested && !_logSearchCancelledError;
                OnSearchEnded();
                if (!devicePicked)
                {
                    await searchConnection.Close();
                }
            }
            else
            {
                // searchSuccessfull false makes the scan's OperationCanceledException show the
                // cancelled message.
                CancelSearch(searchSuccessfull: false);
                await _searchTargetConnection.Close();
            }
        }

        /// <summary>
        /// Each search gets a new connection from DeviceConnectionFactory and a new token source.
        /// The progress handler is attached here and detached in OnSearchEnded; without the detach,
        /// a later scan would run the handler twice per report.
        /// </summary>
        private void OnSearchBegin()
        {
            IsSearching = true;
            SearchProgress = 0;
            _searchedAddressesCounter = 0;
            _searchTargetConnection = DeviceConnectionFactory.Create();
            _searchCancellationTokenSource = new CancellationTokenSource();
            _searchProgress.ProgressChanged += SearchProgressChanged;
        }

        private void OnSearchEnded()
        {
            IsSearching = false;
            SearchProgress = 0;
            _searchedAddressesCounter = 0;
            // Clearing the token source makes a later CancelSearch a no-op; the connection object
            // itself is closed or kept by the caller.
            _searchTargetConnection = null;
            _searchCancellationTokenSource = null;

            _searchProgress.ProgressChanged -= SearchProgressChanged;
        }

        private void SearchProgressChanged(object sender,  DeviceConnection e)
        {
            //
            // Update progress in percentege and add connection if
            // it was found (not null because progress may increment by 1)
            // Also apply filtering by type if client exists
            //

            SearchProgress = MathUtils.LimitToRange(++_searchedAddressesCounter / 255.0 * 100.0, 0, 100);
            if (e != null)
            {
                // With a linked client, devices whose ResolvedID differs from its ID still count
                // toward progress but are not listed.
                if (_client != null && e.ResolvedID != _client.ID)
                {
                    return;
                }
                AvailableDevices.Add(e);

                //
                // Fix selection issue
                //

                SelectedDevice = e;
            }
        }

        /// <summary>
        /// Serial and EM serial share one check; any other medium value throws ArgumentException.
        /// </summary>
        private bool ValidateConnectionSettings()
        {
            switch(SelectedMedium)
            {
                case MEDIUM_TYPE.ETHERNET: return ValidateEthernetSettings();
                case MEDIUM_TYPE.SERIALPORT: return ValidateSerialSettings();
                case MEDIUM_TYPE.EM_SERIALPORT: return ValidateSerialSettings();
                default:
                    throw new ArgumentException("Unknown medium type");
            }
        }  

        private bool ValidateSerialSettings()
        {
            // Only emptiness is checked; a name that is no longer in PortNames still passes.
            if (string.IsNullOrEmpty(SerialConnectionSettings.PortName))
            {
                Reporter.StatusError(UserMessages.SelectedPortInvalid);
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool ValidateEthernetSettings()
        {
            if (string.IsNullOrEmpty(EthernetConnectionSettings.Address))
            {
                Reporter.StatusError(UserMessages.SelectedIpAddressEmpty);
                return false; // Both errors cannot be shown so return immediatelly
            }
            // IPAddress.TryParse accepts IPv4 and IPv6 text; host names are rejected.
            if (!IPAddress.TryParse(EthernetConnectionSettings.Address, out IPAddress ip))
            {
                Reporter.StatusError(UserMessages.SelectedIpAddressFormatInvalid);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Does nothing with no selection. Otherwise it cancels any running scan as a success, so
        /// the connection stays open for the device, then awaits the callback: false drops the
        /// device from the recent list, true stops port watching.
        /// </summary>
        private async Task ChooseConnection()
        {
            //
            // Invoke callback, if connection is created and is it of the correct ID
            // cache the connection and close this dialog
            //

            var targetConnection = SelectedDevice; // null if nothing is selected (searching may be in process)
            if (targetConnection != null)
            {
                CancelSearch(searchSuccessfull: true);
                if (!await _callback(targetConnection))
                {
                    //
                    // This connection failed, remove it and let next connection be attempted
                    //

                    LastConnnectionsCollection.Remove(targetConnection);
                }
                else
                {
                    StopWatchingSystemPortsChanges();
                }
            }
        }

        /// <summary>
        /// Called with true by ChooseConnection and with false by a second search command.
        /// </summary>
        private void CancelSearch(bool searchSuccessfull)
        {
            try
            {
                //
                // Important! The cancelled error flag must be set before call to cancel so the
                // error is reported only on cancellation before connecting to selected device
                //

                _logSearchCancelledError = searchSuccessfull == false;

                //
                // Force the ScanForDevice task to stop executing
                // Cancellation source may be out of scope in some cases and exception will be raised calling cancel
                //

                _searchCancellationTokenSource?.Cancel();
            }
            catch { }
        }
        
        private ModuleBaseViewModel _clientViewModel;
        /// <summary>
        /// Number of progress reports in the current search; it drives SearchProgress.
        /// </summary>
        private int _searchedAddressesCounter;
        private Progress<DeviceConnection> _searchProgress;
        private ManagementEventWatcher _insertionWatcher;
        private ManagementEventWatcher _removalWatcher;
        private ConnectionEstablishedHandler _callback;
        private CancellationTokenSource _searchCancellationTokenSource;
        /// <summary>
        /// Configuration object of the linked client; null means no filtering by ID.
        /// </summary>
        private Core.ConfigurationObject _client;
        private DeviceConnection _searchTargetConnection;
        private bool _logSearchCancelledError;
    }
}
