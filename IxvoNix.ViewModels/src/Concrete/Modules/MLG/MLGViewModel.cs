/*
 * View model for an MLG device. It wraps an MLGBase configuration object and exposes commands that
 * reset modules, build or read the presence list, read program versions, read or write the device
 * clock, and connect or disconnect. Each device command first asks the model whether it may write
 * or fetch, then sends a frame through the model's connection and reports the outcome through
 * Reporter. Connecting and disconnecting also unblock or block observers down the IManager
 * subtree. The Excel export copies an embedded workbook template to the chosen path and fills it
 * through an exporter, a step that subclasses replace; lifecycle hooks are forwarded to
 * CaseViewModel.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Protocols.TALMERENProtocol;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Data.Changelog;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Misc;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.Excel;
using System.IO;
using System.Reflection;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{

    public class MLGViewModel : ModuleBaseViewModel, IManager
    {
		/// <summary>
		/// Order asking the device to build a new presence list: the PRESENCE question code 0x08
		/// with the order bit 0x80 set, as the other order codes pair with their questions.
		/// </summary>
		private const byte PRESENCE_LIST_ORDER = 0x88;

		/// <summary>
		/// Token the MLG device view models are registered under with the view-model factory.
		/// </summary>
		public const string MLG_TO_STRING = "MLG";

		/// <summary>
		/// Starts empty; the constructor replaces it with the model's current children through
		/// TranslatePresenceList.
		/// </summary>
		private SafeObservableCollection<ConfigurationObject> presenceList = new SafeObservableCollection<ConfigurationObject>();

		/// <summary>
		/// Read commands swap in a whole new collection rather than filling this one, so
		/// SetProperty raises a change notification and the view rebinds to the new list.
		/// </summary>
		public SafeObservableCollection<ConfigurationObject> PresenceList
		{
			get { return presenceList; }
			set { SetProperty(ref presenceList, value); }
		}

		/// <summary>
		/// Set to a plain CaseViewModel here; subclasses may replace it through the protected
		/// setter, and the lifecycle overrides reach it with ?. so a null case model is tolerated.
		/// </summary>
		public CaseViewModel CaseViewModel { get; protected set; }
		public ObservableCollection<ChangelogEntry> InternalChangeLog { get; }
		public ParameterizedAsyncRelayCommand<ConfigurationObject> RequestResetModuleCommand { get; }
		public AsyncRelayCommand RequestResetWorldWindowCommand { get; }
		public AsyncRelayCommand DoNewPresenceListCommand { get; }
		public AsyncRelayCommand ReadPresenceListCommand { get; }
		public RelayCommand LoadModulesInternalChangelogCommand { get; }
		public RelayCommand RefreshPresenceListCommand { get; }
		public AsyncRelayCommand ReadModulesProgramVersionsCommand { get; }
		public AsyncRelayCommand ToggleConnectionCommand { get; }
		public AsyncRelayCommand WriteTimeToDeviceCommand { get; }
		public AsyncRelayCommand ReadTimeFromDeviceCommand { get; }

		/// <summary>
		/// Rejects any object that is not an MLGBase, so the methods below can treat the
		/// represented object as one. Because TranslatePresenceList is virtual, a subclass override
		/// runs here, before the subclass constructor body has executed.
		/// </summary>
		public MLGViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {
			if (representedObj is MLGBase == false)
			{
				throw new ArgumentException("Represented object in MLGViewModel must be of type MLGBase");
			}
            this.ReadPresenceListCommand = new AsyncRelayCommand(this.ReadExistingPresenceList);
            this.DoNewPresenceListCommand = new AsyncRelayCommand(this.DoNewPresenceList);
            this.LoadModulesInternalChangelogCommand = new RelayCommand(this.LoadModulesInternalChangelog);
            this.RequestResetModuleCommand = new ParameterizedAsyncRelayCommand<ConfigurationObject>(this.RequestResetModule);
            this.RequestResetWorldWindowCommand = new AsyncRelayCommand(this.RequestResetWorldWindow);
			this.ReadModulesProgramVersionsCommand = new AsyncRelayCommand(this.ReadModulesProgramVersions);
			this.WriteTimeToDeviceCommand = new AsyncRelayCommand(WriteTimeToDevice);
			this.ReadTimeFromDeviceCommand = new AsyncRelayCommand(ReadTimeFromDevice);
			this.ToggleConnectionCommand = new AsyncRelayCommand(ToggleConnection);
			this.InternalChangeLog = new ObservableCollection<ChangelogEntry>();
            this.CaseViewModel = new CaseViewModel();
            TranslatePresenceList();

		}

		/// <summary>
		/// Yields the direct children that implement IManager and then this view model itself;
		/// grandchildren are not visited.
		/// </summary>
		public IEnumerable<ModuleBaseViewModel> GetObservables()
		{
			foreach (var child in this.Children)
			{
				if (child is IManager)
				{
					yield return child;
				}
			}

			if (this != null)
			{
				yield return this;
			}
		}

        /// <summary>
        /// Sends a RESET order with a 22-byte zeroed payload to the given module and waits for the
        /// reply. The reply counts as confirmed only when its 15 bytes from index 7 (indices 7 to
        /// 21) are all 0xE3 or are all 0xE1; a mix of the two reports failure. A reply shorter than
        /// 22 bytes makes the ArraySegment constructor throw.
        /// </summary>
        protected async Task RequestResetModule(ConfigurationObject obj)
        {
            if (await obj.CanWrite())
            {
				var orderFrame = obj.Connection.CreateFrame(new byte[22], ORDER_TYPE.RESET, 0, 0);
                
                // This MLG's own model must also allow writing; if it does not, nothing is sent
                // and no status is reported.
                if (await ConfObj.CanWrite())
                {
                    //czekaj na odpowiedź potwierdzajacą przyjęcie żądania
                    var result = await obj.Connection.ExchangeReadAsync(orderFrame, IxvoNix.Core.DataIO.REQUEST_TYPE.WRITE);
                    var confirm = new ArraySegment<byte>(result, 7, 15);

                    if(confirm.All(d => d == 0xE3) || confirm.All(d => d == 0xE1))
                    {
                        Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ModuleResetSuccessfull);
                    }
                    else
                    {
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.ModuleResetFailed);
                    }
                }
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Brak połączenia z urządzeniem");
            }
        }

        /// <summary>
        /// Unlike RequestResetModule, builds the frame with TALMERENFrameFactory so that it is
        /// addressed to the world-window id mapped from the device ID. The interface address and
        /// field id still come from the device's connection, and the reply is judged by the same
        /// 15-byte check.
        /// </summary>
        private async Task RequestResetWorldWindow()
        {
            var device = this.ConfObj as MLGBase;
            var worldWindowId = WorldWindowToRealDeviceMap.GetWorldWindowId((byte)device.ID);

            if (await device.CanWrite())
            {
                var orderFrame = TALMERENFrameFactory.Create(new byte[22], worldWindowId, device.Connection.DeviceInterfaceAddress, device.Connection.FieldID, ORDER_TYPE.RESET, 0, 0);
                var result = await device.Connection.ExchangeReadAsync(orderFrame, IxvoNix.Core.DataIO.REQUEST_TYPE.WRITE);
                
                var confirm = new ArraySegment<byte>(result, 7, 15);

                if (confirm.All(d => d == 0xE3) || confirm.All(d => d == 0xE1))
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ModuleResetSuccessfull);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.ModuleResetFailed);
                }
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Brak połączenia z urządzeniem");
            }
        }

        /// <summary>
        /// The base version copies the model's children into a fresh collection; subclasses can
        /// build the list differently.
        /// </summary>
        protected virtual void TranslatePresenceList()
        {
            this.PresenceList = new SafeObservableCollection<ConfigurationObject>(this.ConfObj.Children);
        }
        /// <summary>
        /// Orders the device to build a new presence list. The local list is cleared and is not
        /// refilled here, so ReadExistingPresenceList has to run afterwards to show the result. The
        /// frame carries no payload, and success depends only on whether the reply passes
        /// IsConfirmationFrame.
        /// </summary>
        protected virtual async Task DoNewPresenceList()
        {

            if (await this.ConfObj.CanWrite())
            {
                this.PresenceList.Clear();
                var prezenceListRequest = this.ConfObj.Connection.CreateFrame(null, (ORDER_TYPE)PRESENCE_LIST_ORDER, 0, 0);
             
                if (await this.ConfObj.Connection.ExchangeWriteAsync(prezenceListRequest, TALMERENUtils.IsConfirmationFrame))
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.PresenceListCreationSuccessfull);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.PresenceListCreationFailed);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }
        /// <summary>
        /// Fetches the logical module tree through the model's tree-fetch strategy and replaces
        /// PresenceList with the children of the returned configuration. The list is cleared before
        /// the await, so the view shows it empty while the fetch runs.
        /// </summary>
        protected virtual async Task ReadExistingPresenceList()
        {
            if (await this.ConfObj.CanFetch())
            {
				Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Reading existing presence list");
                var mlg = this.ConfObj as MLGBase ?? throw new ArgumentException();
                this.PresenceList.Clear();

                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ct = cts.Token;


                var confWithLogicalTree = await mlg.TreeFetcherStrategy.FetchLogicalTreeAsync(mlg.Connection, ct,Reporter.Instance);

				Reporter.Log(null, LOG_ENTRY_TYPE.INFO, $"Found {confWithLogicalTree.Children.Count} modules");


				this.PresenceList = new SafeObservableCollection<ConfigurationObject>(confWithLogicalTree.Children);
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }

        /// <summary>
        /// Unlike the other commands, sets no status when fetching is not allowed. The fetch itself
        /// runs in Tasks.FetchProgramVersions without a cancellation token.
        /// </summary>
        protected virtual async Task ReadModulesProgramVersions()
        {
            
            var mlg = this.ConfObj as MLGBase;
            if (mlg != null && await mlg.CanFetch())
            {
                await Tasks.FetchProgramVersions(mlg, CancellationToken.None);
            }
        }

		/// <summary>
		/// Hands the model itself to its time strategy. Write permission is checked first, and a
		/// no-connection status is shown otherwise.
		/// </summary>
		protected virtual async Task WriteTimeToDevice()
		{

			if (await this.ConfObj.CanWrite())
			{
				var mlg = (this.ConfObj as MLGBase);
				await mlg.TimeStrategy.SetTimeAsync(mlg, CancellationToken.None);
			}
			else
			{
				Reporter.StatusError("Brak połączenia z urządzeniem");
			}
		}

		/// <summary>
		/// Mirrors WriteTimeToDevice, but is gated on fetch permission instead of write permission.
		/// </summary>
		protected virtual async Task ReadTimeFromDevice()
		{

			if (await this.ConfObj.CanFetch())
			{
				var mlg = (this.ConfObj as MLGBase);
				await mlg.TimeStrategy.FetchTimeAsync(mlg, CancellationToken.None);
			}
			else
			{
				Reporter.StatusError("Brak połączenia z urządzeniem");
			}
		}

		/// <summary>
		/// The case view model is notified after the base hook has run and receives this view
		/// model.
		/// </summary>
		public override void OnCreated()
        {
            base.OnCreated();
            this.CaseViewModel?.OnCreated(this);

        }
        /// <summary>
        /// Disconnects in the background: Task.Run starts ConfObj.Disable, and OnDeleted returns
        /// without waiting for it or looking at its result.
        /// </summary>
        public override void OnDeleted()
        {
            base.OnDeleted();
            Task.Run(this.ConfObj.Disable);

		}
		/// <summary>
		/// Children reach the case view model only after the base class has handled them; removal
		/// keeps the same order.
		/// </summary>
		public override void OnChildAdded(ModuleBaseViewModel child)
        {
            base.OnChildAdded(child);
            this.CaseViewModel?.OnChildAdded(child);
        }

        public override void OnChildRemoved(ModuleBaseViewModel child)
        {
            base.OnChildRemoved(child);
            this.CaseViewModel?.OnChildRemoved(child);
        }

        public override void OnDeselected()
        {
            base.OnDeselected();
        }

        /// <summary>
        /// Chooses connect or disconnect from the live connection state. Observers are blocked only
        /// after a successful disconnect and unblocked only after a successful connect, so a
        /// failure leaves them as they were. With no connection object, nothing happens and no
        /// status is shown.
        /// </summary>
        public async Task ToggleConnection()
        {
            if (this.ConfObj.Connection != null)
            {
                if (await this.ConfObj.Connection.IsConnected())
                {
                    if (await this.ConfObj.Disable())
                    {
						ToggleBlockObservers(true);
						Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.DisconnectWithDeviceSuccessfull);
					}
                    else
                    {
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.DisconnectWithDeviceFailed);
                    }
                }
                else
                {
                    if (await this.ConfObj.Enable(true))
                    {
						ToggleBlockObservers(false);
						Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ConnectWithDeviceSuccessfull);
                    }
                    else
                    {
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.ConnectWithDeviceFailed);
                    }
                }
            }
        }

        protected void LoadModulesInternalChangelog()
        {
        }

        /// <summary>
        /// Sets a busy status, asks for a target path, writes the template there and then fills it.
        /// If the dialog returns false, no file is written and no further status is set. Any
        /// exception from the template copy or the export is reported as a failed export and
        /// logged.
        /// </summary>
        protected void ExportToIECExcel()
        {
            try
            {
                MLGBase mlgbase = ConfObj as MLGBase;
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.ExportIecPointsInProgress);
                if (FileDialogService.SaveIecPoints(ConfObj.Name, out string filePath))
                {
                    // The template is written to filePath first, so the export step works on that
                    // copy.
                    CreateBaseFileOnPath(filePath);
                    ExportIECPointsToExcelOnFilepath(filePath, mlgbase);
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ExportIecPointsFinished);

                }
            }
            catch (Exception ex)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.ExportIecPointsFailed);
                Reporter.LogError("Error while trying to export iec codes to excel", ex);
            }
        }

        /// <summary>
        /// Writes the name and header, the serial number, the communication ports and then the
        /// tracks. The finally block disposes the exporter even when a write throws, and the
        /// exception then reaches ExportToIECExcel.
        /// </summary>
        protected virtual void ExportIECPointsToExcelOnFilepath(string filePath, MLGBase device)
        {
            IECPointsExporter exporter = new IECPointsExporter(filePath);

            try
            {
                exporter.Open();
                exporter.WriteDeviceName(device.Name, device.Header);
                exporter.WriteGeneralInfo(device.SerialNumber);
                exporter.WriteCommunicationPortsInfo(device.CommPorts.ToArray());
                exporter.ExportTracks(device);
            }
            finally
            {
                exporter.Dispose();
            }
        }

        /// <summary>
        /// Copies the workbook embedded under this resource name to filePath, overwriting any
        /// existing file. The lookup uses the entry assembly, so the resource must be embedded in
        /// the application executable. If it is missing, GetManifestResourceStream returns null and
        /// the Length access throws.
        /// </summary>
        protected void CreateBaseFileOnPath(string filePath)
        {

            var entryAssembly = Assembly.GetEntryAssembly();
            var resourceName = "IxvoNix.Resources.KODY_IEC_BASE.xlsx";
            byte[] buffer = null;
            using (var resource = entryAssembly.GetManifestResourceStream(resourceName))
            {
                buffer = new byte[resource.Length];
                resource.Read(buffer, 0, buffer.Length);
            }

            File.WriteAllBytes(filePath, buffer);

        }
        /// <summary>
        /// Blocks or unblocks every IObserver component of this view model, then calls the same
        /// method on each direct child that implements IManager. The walk goes as deep as those
        /// implementations pass it on.
        /// </summary>
        public void ToggleBlockObservers(bool blocked)
        {
            foreach (var observer in this.GetComponents<IObserver>())
            {
                observer.ToggleBlock(blocked);
            }

            foreach (var child in Children)
            {
                if (child is IManager mngr)
                {
                    mngr.ToggleBlockObservers(blocked);
                }
            }
        }
    }
}
