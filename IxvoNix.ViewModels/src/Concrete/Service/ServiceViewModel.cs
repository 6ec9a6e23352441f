/*
 * Backs the service panel: each command either acts on the device or module selected in the
 * configuration explorer, or opens another page by raising ChangeViewModelRequest with a newly
 * built view model. Resetting removes the device from the explorer, reconnects and fetches its
 * tree anew, while testing picks a strategy for the selected module and runs it. IO requests from
 * the memory read page pass through this class and leave through its IO_OperationRequest event.
 */
using System;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.Data;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.ViewModels.Delegates;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Service;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies;

namespace IxvoNix.ViewModels.Concrete.Service
{
    public class ServiceViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of CurrentDevice and CurrentlySelected, and the place where trees are selected,
        /// removed and added.
        /// </summary>
        private ConfigurationExplorerViewModel _configExpl;

        /// <summary>
        /// Raised by SendIO_OperationRequest, which child pages receive as a callback.
        /// </summary>
        public event IO_OperationHandler IO_OperationRequest;
        /// <summary>
        /// The handler receives the view model to show in place of this one.
        /// </summary>
        public event EventHandler<ViewModelBase> ChangeViewModelRequest;

        public ParameterizedRelayCommand<LOG_TYPE> OpenLogFileCommand { get; }
        public AsyncRelayCommand ResetCurrentConfigurationCommand { get; }
        public AsyncRelayCommand CarryOutDeviceTestCommand { get; }
        public AsyncRelayCommand ResetDeviceCommand { get; }

        public RelayCommand OpenScriptsPanelCommand { get; }
        public RelayCommand ShowReadMemoryViewCommand { get; }
        public RelayCommand CloseServiceCommand { get; }
        public RelayCommand ShowFullViewCommand { get; }
        public RelayCommand ShowConsoleCommand { get; }
        public RelayCommand ShowLogicConfiguratorCommand { get; }
        public RelayCommand OpenConnectWithModuleViewCommand { get; }

        public ServiceViewModel(ConfigurationExplorerViewModel configExpl)
        {
            _configExpl = configExpl;

            OpenLogFileCommand = new ParameterizedRelayCommand<LOG_TYPE>(OpenLogFile);
            ShowReadMemoryViewCommand = new RelayCommand(ShowReadMemoryView);
            CloseServiceCommand = new RelayCommand(CloseService);
            ShowFullViewCommand = new RelayCommand(ShowFullView);
            ShowConsoleCommand = new RelayCommand(ShowConsoleWindow);
            ResetCurrentConfigurationCommand = new AsyncRelayCommand(ResetConfiguration);
            CarryOutDeviceTestCommand = new AsyncRelayCommand(CarryOutDeviceTest);
            ResetDeviceCommand = new AsyncRelayCommand(ResetDeviceOrder);
            OpenScriptsPanelCommand = new RelayCommand(OpenScriptsPanel);
            OpenConnectWithModuleViewCommand = new RelayCommand(OpenConnectWithModuleView);
            ShowLogicConfiguratorCommand = new RelayCommand(ShowLogicConstructorView);
        }

        private void ShowConsoleWindow()
        {
        }

        private void ShowFullView()
        {
            ModuleBaseViewModel currentMLBViewModel = _configExpl.CurrentlySelected;
            // Only a selection whose configuration object implements IHasTracks is reselected; a
            // null selection does nothing.
            if (currentMLBViewModel?.ConfObj is IHasTracks)
                _configExpl.ChangeSelectedConfigurationTo(currentMLBViewModel);
        }

        private void CloseService()
        {
            // Closes by asking the explorer to select its current item again.
            _configExpl.ChangeSelectedConfigurationTo(_configExpl.CurrentlySelected);
        }

        private void ShowReadMemoryView()
        {
            ModuleBaseViewModel deviceViewModel = _configExpl.CurrentDevice;
            // Both a device and a selected module are needed; if either is missing, nothing opens.
            if (deviceViewModel == null) return;
            ModuleBaseViewModel selectedModuleViewModel = _configExpl.CurrentlySelected;
            if (selectedModuleViewModel == null) return;

            // The callback lets the memory page raise IO requests that are forwarded through this
            // class's event.
            ChangeViewModelRequest.Invoke(this, new MemoryReadViewModel(deviceViewModel, selectedModuleViewModel, SendIO_OperationRequest));
        }

        private void ShowLogicConstructorView()
        {
        }

        private void OpenScriptsPanel()
        {
            ScriptsViewModel scriptsPageViewModel = new ScriptsViewModel();
            ChangeViewModelRequest.Invoke(this, scriptsPageViewModel);
        }

        private void SendIO_OperationRequest(IO_OperationRequest request)
        {
            IO_OperationRequest.Invoke(this, request);
        }

        private void OpenLogFile(LOG_TYPE logType)
        {
            LogFileViewModel logFileViewModel = new LogFileViewModel(logType);
            ChangeViewModelRequest.Invoke(this, logFileViewModel);
        }

        /// <summary>
        //    Resetting of configuration is preformed in 3 steps:
        //    1) Disable <see cref="MLGBase"/> object along with children objects.
        //    2) Remove ViewModel for a device to reset (child on the left panel)
        //    3) Fetch new configuration from the device and add new ViewModel
        /// </summary>
        /// <returns></returns>
        private async Task ResetConfiguration()
        {
            ModuleBaseViewModel deviceViewModel = _configExpl.CurrentDevice;
            if (deviceViewModel == null)
            {
                Reporter.StatusError(UserMessages.CannotResetConfigurationNoModule);
                Reporter.LogError("Device to reset was null", null);
                return;
            }
            // Assumes the current device's configuration object is an MLGBase; its Connection and
            // TreeFetcherStrategy are still used after the view model is removed.
            var deviceConfObj = deviceViewModel.ConfObj as MLGBase;

            await deviceConfObj.Disable();
            Reporter.Log(LOG_ENTRY_TYPE.INFO, "Resetting configuration of " + deviceConfObj.GetType().FullName);

            // From here on the device is absent from the explorer, even if reconnecting below
            // fails.
            _configExpl.RemoveObjectCommand.Execute(deviceViewModel);

            // Start is tried only when the connection is not already up; if it still fails, the
            // reset ends with an error status.
            bool success = await deviceConfObj.Connection.IsConnected();
            if (!success)
                success = await deviceConfObj.Connection.Start();
            if (!success)
            {
                Reporter.StatusError(UserMessages.CannotResetConfigurationNoConnection);
                return;
            }

            // Builds a fresh configuration tree from the device, with no cancellation and
            // Reporter.Instance passed as the reporter.
            var newDeviceConfObj = await deviceConfObj.TreeFetcherStrategy.FetchLogicalTreeAsync(deviceConfObj.Connection, System.Threading.CancellationToken.None, Reporter.Instance);

            ModuleBaseViewModel newDeviceViewModel = _configExpl.AddConfigurationObject(newDeviceConfObj);
            // The new tree is added first, then a fetch for all is requested on its view model.
            _configExpl.RequestFetchForAllCommand.Execute(newDeviceViewModel);
        }

        private async Task CarryOutDeviceTest()
        {
            ModuleBaseViewModel moduleViewModel = _configExpl.CurrentlySelected;
            if (moduleViewModel == null)
            {
                Reporter.StatusError(UserMessages.NoModuleToTest);
                return;
            }

            ConfigurationObject moduleConfObj = moduleViewModel.ConfObj;
            // The test runs only if the module reports it can write.
            bool writingPossible = await moduleConfObj.CanWrite();
            if (!writingPossible)
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
                return;
            }
            Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Test requested on module {moduleConfObj.Name}");

            // The strategy is chosen per configuration object; when none is returned, the command
            // ends without a message.
            ITestStrategy strategy = TestStrategiesBank.Get(moduleConfObj);
            // The returned bool is not used here; the shown strategies set the status themselves.
            if (strategy != null) await strategy.RunTestAsync(moduleViewModel);
        }

        private Task ResetDeviceOrder()
        {
            // Only reports a status error and completes at once.
            Reporter.StatusError(UserMessages.FeatureNotImplemented);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends a request for opening a page for changing connection details of the current CU.
        /// The request only contains a device object, since module communicate directly with the device.
        /// </summary>
        private void OpenConnectWithModuleView()
        {
            ModuleConnectionViewModel moduleConnectionViewModel = new ModuleConnectionViewModel();
            // The page reports the device and module it connected to through ModuleConnected.
            moduleConnectionViewModel.ModuleConnected += ModuleDirectConnectionEstablished;
            ChangeViewModelRequest.Invoke(this, moduleConnectionViewModel);
        }

        private void ModuleDirectConnectionEstablished(MLGBase device, ConfigurationObject module)
        {
            //1. Reset connection
            device.Initialize();

            //2. Skip the healthcheck procedure as all health check properties are hardcoded and the clearing of MLB cannot happen in this case anyway
            device.NumConfigurationHalfPages = 0;
            device.LabelCount = 0;
            // Together with the zeroed counts above, this leaves the device with no fetcher or
            // writer strategy.
            device.FetcherStrategy = null;
            device.WriterStrategy = null;

            // The module is initialized and attached to the device, and the device then takes over
            // the module's connection.
            module.Initialize();
            device.AddChild(module);
            device.ChangeConnection(module.Connection);

            //4. Add tree to the explorer
            _configExpl.AddConfigurationObject(device);
        }
    }
}
