using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.AccessControls;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Data.Changelog;
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Concrete.Service;
using IxvoNix.ViewModels.Delegates;
using IxvoNix.ViewModels.FactoryConfigurations;
using System;
using System.Threading.Tasks;
using System.IO;

namespace IxvoNix.ViewModels
{
    /// <summary>
    /// View model used internally by the <see cref="IxvoNixFactoryEditor"/> view. Serves as the main glue between the logic and the application.
    /// </summary>
    public class EditorViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Object that represents the model of the <see cref="AccessControlViewModel"/>
        /// </summary>
        public AccessControl AccessControl { get; }

        /// <summary>
        /// View model for the dropdown user list in the topmost area of the main window.
        /// </summary>
        public AccessControlViewModel AccessControlViewModel { get; }

        /// <summary>
        /// The view model for the File menu.
        /// </summary>
        public FileMenuViewModel FileMenuViewModel { get; }

        public ServiceViewModel ServiceViewModel { get; }

        /// <summary>
        /// The viewmodel that allows for copy and paste functionality within and between modules.
        /// </summary>
        public BufferManagerViewModel BufferManagerVm { get; }

        /// <summary>
        /// The viewmodel used for routing which module configuration's are to be displayed.
        /// </summary>
        public NavigationViewModel NavigationViewModel { get; }

        /// <summary>
        /// The view model for the Setting's menu.
        /// </summary>
        public SettingsViewModel SettingsViewModel { get; }

        /// <summary>
        /// The view model that provides module configuration viewing capabilties, as well as allowing for
        /// <see cref="ConfigurationObject"/> manipulation.
        /// </summary>
        public ConfigurationExplorerViewModel ConfigurationExplorerViewModel { get; }

        /// <summary>
        /// The view model that provides file and device option for fetching and writing configurations.
        /// </summary>
        public ConfigurationIOViewModel ConfigurationIoVm { get; }

        /// <summary>
        /// Status bar that informs the user about the state of the software.
        /// </summary>
        public StatusBarViewModel StatusBarVM { get; }

        /// <summary>
        /// The view model that allows for changing the software's connection.
        /// </summary>
        public ConnectionControlViewModel ConnectionControlViewModel { get; }

        public ToolsViewModel ToolsMenuViewModel { get; }

        public FactoryConfigurationsViewModel FactoryConfigurationsViewModel { get; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="EditorViewModel"/>. Used by the <see cref="IxvoNixFactoryEditor"/>
        /// through XAML as the main view model.
        /// </summary>
        public EditorViewModel()
        {
            // Initializing and opening database connection singleton instance. Release at application destruction.
            IxvoNixDatabaseConnection.Open();

            // Load Changelog data before Module Database to allow for update-check
            ModuleChangelogManager.LoadChangelog();
            // The changelog must already be loaded at this point, because the module database load
            // relies on it for the update check.
            ConfigurationObjectDatabase.Load();

            // Initializing settings from the application settings cfg file
            Settings.Load();

            // Initializing all view models
            // Menus
            FileMenuViewModel = new FileMenuViewModel();
            NavigationViewModel = new NavigationViewModel();
            SettingsViewModel = new SettingsViewModel();

            // Module Config
            ConfigurationExplorerViewModel = new ConfigurationExplorerViewModel();
            ConfigurationIoVm = new ConfigurationIOViewModel();
            ConnectionControlViewModel = new ConnectionControlViewModel();
            BufferManagerVm = new BufferManagerViewModel();
            // ServiceViewModel takes the explorer instance, so the explorer has to be constructed
            // before it.
            ServiceViewModel = new ServiceViewModel(ConfigurationExplorerViewModel);
            ToolsMenuViewModel = new ToolsViewModel();
            FactoryConfigurationsViewModel = new FactoryConfigurationsViewModel();

            //Statusbar
            StatusBarVM = new StatusBarViewModel();

            // Acces Control
            AccessControlViewModel = new AccessControlViewModel();
            // This is the shared singleton, so the access-level subscription below listens to the
            // same object the rest of the application changes.
            AccessControl = AccessControl.Instance;

            #region Event Connections
            //General
            Reporter.Instance.NewStatus += (object sender, APPLICATION_STATUS st, string text) =>
            {
                // Every status raised through Reporter ends up here, and the status bar decides
                // whether it is kept in the history list.
                StatusBarVM.ChangeState(st, text);
            };

            //File Menu
            FileMenuViewModel.NewConfigurationfile += (sender, e) =>
            {
                // Starting a new configuration file drops every configuration object that is
                // currently open.
                ConfigurationExplorerViewModel.RemoveAllConfigurationObjects();
            };

            FileMenuViewModel.FileLoaded += (sender, e) =>
            {
                ConfigurationExplorerViewModel.AddConfigurationObject(e);
            };

            ConfigurationExplorerViewModel.IO_OperationRequest += ConfigurationIoVm.HandleRequest;
            ConfigurationExplorerViewModel.FileOperationRequest += FileMenuViewModel.HandleRequest;
            ConfigurationExplorerViewModel.RequestChangeTargetConnection += (sender, e) =>
            {
                // The explorer and IO requests (see below) both go through the same
                // connection-change action, so the connection switch logic exists in only one
                // place.
                ConnectionControlViewModel.ChangeConnectionCommand.ExecutedAction.Invoke(e);
            };

            ConfigurationExplorerViewModel.ChangeViewModelRequest += NavigationViewModel.ChangeSelectedViewModel;
            // DeviceChanged has three subscribers here: the buffer manager, access control and
            // factory configurations. Each of them must be attached before a device can be
            // selected.
            ConfigurationExplorerViewModel.DeviceChanged += BufferManagerVm.DeviceChanged;

            //Configuration IO
            ConfigurationIoVm.OnConfigurationBeginFetch += BufferManagerVm.StopObserving;
            // Copy/paste observation is paused for the whole fetch or write. It is resumed on
            // success and on failure alike, so a failed operation does not leave observation
            // switched off.
            ConfigurationIoVm.OnConfigurationBeginWrite += BufferManagerVm.StopObserving;
            ConfigurationIoVm.OnConfigurationEndFetch += BufferManagerVm.StartObserving;
            ConfigurationIoVm.OnConfigurationEndWrite += BufferManagerVm.StartObserving;
            ConfigurationIoVm.OnConfigurationFetchFailed += BufferManagerVm.StartObserving;
            ConfigurationIoVm.OnConfigurationWriteFailed += BufferManagerVm.StartObserving;

            ConfigurationIoVm.OnConnectionRequested += (sender, e) =>
            {
                ConnectionControlViewModel.ChangeConnectionCommand.ExecutedAction.Invoke(e);
            };

            ConfigurationIoVm.FileOperationRequested += FileMenuViewModel.HandleRequest;

            //Connection Control
            ConnectionControlViewModel.ChangeViewModelRequest += NavigationViewModel.ChangeSelectedViewModel;
            ConnectionControlViewModel.ChangeSelectedRequest += (sender, e) =>
            {
                ConfigurationExplorerViewModel.ChangeSelectedConfigurationTo(e);
            };

            // This is an async void handler, so an exception thrown inside
            // HandleNewConfigurationFetched is not surfaced to the connection view model.
            ConnectionControlViewModel.NewDeviceConfigurationFetched += async (sender, e) =>
            {
                await HandleNewConfigurationFetched(e);
            };

            ServiceViewModel.IO_OperationRequest += ConfigurationIoVm.HandleRequest;
            ServiceViewModel.ChangeViewModelRequest += NavigationViewModel.ChangeSelectedViewModel;

            // User Control
            AccessControl.AccessLevelChanged += AccessControlViewModel.AccessControlViewModel_HandleOnUserChanged;
            ConfigurationExplorerViewModel.DeviceChanged += AccessControlViewModel.AccessControlViewModel_HandleCurrentDeviceChanged;

            ConfigurationExplorerViewModel.DeviceChanged += FactoryConfigurationsViewModel.DeviceChanged;

            // Settings are saved on application exit, not in the finalizer, because finalizers may
            // never run at shutdown. The process exit is used, so no WPF application is needed.
            AppDomain.CurrentDomain.ProcessExit += IxvoNix_ApplicationExitHandler;
            #endregion Event Connections
        }
        #endregion Constructors

        #region Destructor
        /// <summary>
        /// Closes the database singleton that was opened in the constructor. When this runs depends
        /// on garbage collection.
        /// </summary>
        ~EditorViewModel()
        {
            IxvoNixDatabaseConnection.Close();
        }
        #endregion Destructor


        #region Public Methods
        /// <summary>
        /// Accepts an already loaded module view model, a device connection or a file. Any other
        /// object, including null, is ignored.
        /// </summary>
        public void HandleConfigurationOpenRequest(object selectedSource)
        {
            switch (selectedSource)
            {
                case ModuleBaseViewModel viewmodel:
                    ConfigurationExplorerViewModel.ChangeSelectedConfigurationTo(viewmodel);
                    break;
                case DeviceConnection device:
                    ConnectionControlViewModel.ConnectWith(device);
                    break;
                case FileInfo fileInfo:
                    FileMenuViewModel.HandleRequest(this, new FileOperationRequest(FILE_OPERATION.LOAD_FROM_FILE, null, fileInfo.FullName));
                    break;
                default:
                    return;
            }
        }
        #endregion Public Methods


        #region Private Methods
        /// <summary>
        /// With auto-fetch enabled, the configuration read from the device is used as is. Otherwise
        /// a previously saved offline configuration is loaded into the same object if one is found,
        /// and a fresh configuration is created only as the last fallback.
        /// </summary>
        private async Task HandleNewConfigurationFetched(ConfigurationObject confObj)
        {
            if (Settings.Properties.AutoFetchEnabled)
            {
                Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Loading new configuration of type {confObj.GetType().Name}");
                ConfigurationExplorerViewModel.OnNewConfigurationFetched(confObj);
                return;
            }

            if (await FileMenuViewModel.FindAndLoadPreviousConfigIntoObject(confObj))
            {
                Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Loading previously saved offline config");
                ConfigurationExplorerViewModel.AddConfigurationObject(confObj);
            }
            else
            {
                Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Could not find auto saved offline config, creating new configuration");
                ConfigurationExplorerViewModel.OnNewConfigurationFetched(confObj);
            }
        }

        private void IxvoNix_ApplicationExitHandler(object sender, EventArgs e)
        {
            Settings.Save();
        }
        #endregion Private Methods
    }
}
