/*
 * Backs a console screen. It holds settings for three connection kinds (a serial port, an Ethernet
 * address and port, and a medium chosen from MediumFactory), the message to send and the console
 * output, and it offers commands to clear, send and start. The constructor gives every setting a
 * default and turns on the Ixvonix option. The list of serial port names follows the system: WMI
 * device arrival and removal events, raised on background threads, trigger a rescan. Both those
 * threads and WPF bindings take _lock when they touch the collection.
 */
using IxvoNix.Connect;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Net;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using IxvoNix.Connect.Structs;
using System.Management;
using System.IO.Ports;
using System.Windows.Data;

namespace IxvoNix.ViewModels.Concrete.Service.Console
{
    public partial class ConsoleViewModel : ViewModelBase
    {
        #region Properties
        private bool useSerialConnection;
        public bool UseSerialConnection
        {
            get { return useSerialConnection; }
            set { SetProperty(ref useSerialConnection, value); }
        }
        private string connectionPort;
        public string ConnectionPort
        {
            get { return connectionPort; }
            set { SetProperty(ref connectionPort, value); }
        }
        private ObservableCollection<string> currentlyAvailablePorts;
        public ObservableCollection<String> CurrentlyAvailablePorts
        {
            get { return currentlyAvailablePorts; }
            set { SetProperty(ref currentlyAvailablePorts, value); }
        }
        private BITRATE bitrate;
        public BITRATE Bitrate
        {
            get { return bitrate; }
            set { SetProperty(ref bitrate, value); }
        }
        private PARITY parity;
        public PARITY Parity
        {
            get { return parity; }
            set { SetProperty(ref parity, value); }
        }
        private STOP_BITS stopBits;
        public STOP_BITS StopBits
        {
            get { return stopBits; }
            set { SetProperty(ref stopBits, value); }
        }
        private DATA_BITS dataBits;
        public DATA_BITS DataBits
        {
            get { return dataBits; }
            set { SetProperty(ref dataBits, value); }
        }
        private bool useEthernetConnection;
        public bool UseEthernetConnection
        {
            get { return useEthernetConnection; }
            set { SetProperty(ref useEthernetConnection, value); }
        }
        private IPAddress targetIpAddress;
        public IPAddress TargetIpAddress
        {
            get { return targetIpAddress; }
            set { SetProperty(ref targetIpAddress, value); }
        }
        private int targetPort;
        public int TargetPort
        {
            get { return targetPort; }
            set { SetProperty(ref targetPort, value); }
        }
        private bool useIxvonixConnection;
        public bool UseIxvonixConnection
        {
            get { return useIxvonixConnection; }
            set { SetProperty(ref useIxvonixConnection, value); }
        }
        private List<IConnectionMedium> mediums;
        public List<IConnectionMedium> Mediums
        {
            get { return mediums; }
            set { SetProperty(ref mediums, value); }
        }
        private IConnectionMedium selectedIxvonixMedium;
        public IConnectionMedium SelectedIxvonixMedium
        {
            get { return selectedIxvonixMedium; }
            set { SetProperty(ref selectedIxvonixMedium, value); }
        }
        private bool connectionConfigChoosed;
        public bool ConnectionConfigChoosed
        {
            get { return connectionConfigChoosed; }
            set { SetProperty(ref connectionConfigChoosed, value); }
        }
        private bool isStarted;
        public bool IsStarted
        {
            get { return isStarted; }
            set { SetProperty(ref isStarted, value); }
        }
        private bool stopObserve;
        public bool StopObserve
        {
            get { return stopObserve; }
            set { SetProperty(ref stopObserve, value); }
        }
        private bool skipBuffers;
        public bool SkipBuffers
        {
            get { return skipBuffers; }
            set { SetProperty(ref skipBuffers, value); }
        }
        private string messageText;
        public string MessageText
        {
            get { return messageText; }
            set { SetProperty(ref messageText, value); }
        }
        private string consoleText;
        public string ConsoleText
        {
            get { return consoleText; }
            set { SetProperty(ref consoleText, value); }
        }
        #endregion

        #region Commands
        public RelayCommand ClearConsoleBoxCommand { get; }
        public RelayCommand SendMessageCommand { get; }
        public RelayCommand StartConnectionCommand { get; }
        #endregion

        /// <summary>
        /// Guards CurrentlyAvailablePorts. It is registered with WPF's collection synchronization,
        /// so bindings read under the same lock that the WMI event threads hold while they modify
        /// the list.
        /// </summary>
        private object _lock = new object();

        public ConsoleViewModel()
        {
            ClearConsoleBoxCommand = new RelayCommand(ClearConsoleBox, null);
            SendMessageCommand = new RelayCommand(SendMessage, null);
            StartConnectionCommand = new RelayCommand(StartConnnection, null);

            UseSerialConnection = false;
            // This must run before CurrentlyAvailablePorts is read. LastOrDefault picks the last
            // name in collection order, which begins in the order that GetPortNames returns, and
            // it gives null when no ports exist.
            PreparePortsCollection();
            ConnectionPort = CurrentlyAvailablePorts.LastOrDefault();
            Bitrate = BITRATE.B115200;
            DataBits = DATA_BITS.EIGHT;
            StopBits = STOP_BITS.ONE;
            Parity = PARITY.NONE;

            UseEthernetConnection = false;
            TargetIpAddress = IPAddress.Parse("192.168.12.01");
            TargetPort = 8080;

            UseIxvonixConnection = true;
            Mediums = MediumFactory.GetMediums().ToList();
            // FirstOrDefault leaves the selection null if MediumFactory returns no mediums.
            SelectedIxvonixMedium = Mediums.FirstOrDefault();
            PreparePortsCollection();
        }

        #region Private methods

        /// <summary>
        /// Creates the collection and registers the lock before any watcher can raise an event. The
        /// initial fill runs after subscribing, so a device change during the fill still triggers a
        /// rescan, and both rescans take the lock.
        /// </summary>
        private void PreparePortsCollection()
        {
            CurrentlyAvailablePorts = new ObservableCollection<string>();
            BindingOperations.EnableCollectionSynchronization(CurrentlyAvailablePorts, _lock);
            SubscribeToPortsChangedEvents();
            UpdateAvailablePorts();
        }

        /// <summary>
        /// Starts two WMI watchers on Win32_DeviceChangeEvent, one for device arrival (EventType 2)
        /// and one for removal (EventType 3). Either event triggers a full rescan rather than
        /// reading the event's details. The handlers run on background threads, which is why
        /// UpdateAvailablePorts locks.
        /// </summary>
        private void SubscribeToPortsChangedEvents()
        {
            ManagementEventWatcher watcherAdd = new ManagementEventWatcher();
            var queryAdd = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            watcherAdd.EventArrived += (object sender, EventArrivedEventArgs e) => { UpdateAvailablePorts(); };
            watcherAdd.Query = queryAdd;
            watcherAdd.Start();

            ManagementEventWatcher watcherRem = new ManagementEventWatcher();
            var queryRem = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            watcherRem.EventArrived += (object sender, EventArrivedEventArgs e) => { UpdateAvailablePorts(); };
            watcherRem.Query = queryRem;
            watcherRem.Start();
        }

        private void UpdateAvailablePorts()
        {
            // The system query runs outside the lock, so the lock is held only while the
            // collection is edited.
            string[] portNames = SerialPort.GetPortNames();
            lock (_lock)
            {
                // Adds only names that are missing, so repeated rescans create no duplicates, and
                // new ports go to the end.
                foreach (string port in portNames)
                {
                    if (!CurrentlyAvailablePorts.Contains(port))
                    {
                        CurrentlyAvailablePorts.Add(port);
                    }
                }
                // Except yields names in the collection that the system no longer reports. ToList
                // takes a snapshot so the collection can be edited while looping. Example: the
                // collection holds COM1 and COM3 and the system reports COM3 and COM4. The add
                // step gives COM1, COM3, COM4, and this step removes COM1, leaving COM3, COM4.
                foreach (string port in CurrentlyAvailablePorts.Except(portNames).ToList())
                {
                    CurrentlyAvailablePorts.Remove(port);
                }
            }
        }
        #endregion
    }
}
