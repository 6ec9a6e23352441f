/*
 * Keeps the tree of configured devices and their modules for an explorer view, and turns user
 * commands into events for other code to act on. Top-level entries in CurrentConfigurations are
 * devices, and modules hang under them through Parent and AddChild. Setting CurrentlySelected
 * drives the rest: it deselects the previous module, points a shared
 * SingleModuleConfigurationViewModel at the new one, updates CurrentDevice and asks for the detail
 * view to be shown. Fetch, write, import, export and connection commands do no work here; each
 * only raises IO_OperationRequest, FileOperationRequest or RequestChangeTargetConnection with the
 * target module.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Delegates;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;

namespace IxvoNix.ViewModels.Concrete
{
    public class ConfigurationExplorerViewModel : ViewModelBase
    {
        private ModuleBaseViewModel currentlySelected;
        private ModuleBaseViewModel currentDevice;
        /// <summary>
        /// Detail view model handed out through ChangeViewModelRequest. During a selection change
        /// its Module still refers to the previously selected module, which is how the old module
        /// gets deselected and reported.
        /// </summary>
        private SingleModuleConfigurationViewModel _singleModuleConfigurationViewModel;

        /// <summary>
        /// Holds only top-level entries (devices); modules are reached through each entry's
        /// children.
        /// </summary>
        public SafeObservableCollection<ModuleBaseViewModel> CurrentConfigurations { get; set; }


        public ModuleBaseViewModel CurrentlySelected
        {
            get { return currentlySelected; }
            set
            {
                // The previous module is deselected before the field changes. The result of
                // SetProperty is ignored, so assigning the module that is already selected still
                // deselects it and selects it again, raising both events.
                OnConfigurationSelectionChangePreview();
                this.SetProperty(ref currentlySelected, value);
                ChangeSelectedConfigurationTo(value);
            }
        }

        public ModuleBaseViewModel CurrentDevice
        {
            get
            {
                return currentDevice;
            }
            set
            {
                // DeviceChanged is raised only when SetProperty returns true, so reassigning the
                // current device raises nothing.
                if (this.SetProperty(ref currentDevice, value))
                    DeviceChanged(this, value);
            }
        }

        public RelayCommand AddDeviceCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> AddModuleCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RemoveObjectCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestFetchForTargetCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestFetchForAllCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestWriteForTargetCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestWriteForAllCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestForTargetImportCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestForTargetExportCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestForTargetResetConfigurationCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> RequestConnectionChangeCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> ExportModulesLabelsToFileCommand { get; set; }
        public ParameterizedRelayCommand<ModuleBaseViewModel> ImportModulesLabelsFromFileCommand { get; set; }

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event IO_OperationHandler IO_OperationRequest = delegate { };
        public event EventHandler<ModuleBaseViewModel> OnSelectionChangedEvent = delegate { };
        public event EventHandler<ModuleBaseViewModel> OnDeselectionEvent = delegate { };
        public event EventHandler<ModuleBaseViewModel> DeviceChanged = delegate { };
        public event EventHandler<ModuleBaseViewModel> ModuleAdded = delegate { };
        public event EventHandler<ModuleBaseViewModel> ModuleRemoved = delegate { };
        public event EventHandler<ModuleBaseViewModel> RequestChangeTargetConnection = delegate { };
        public event FileOperationHandler FileOperationRequest = delegate { };
        public event EventHandler<ViewModelBase> ChangeViewModelRequest = delegate { };
        
        /// <summary>
        /// Wires every command to its handler. AddDeviceCommand takes no parameter; the others
        /// receive the module the command was invoked for.
        /// </summary>
        public ConfigurationExplorerViewModel()
        {
            _singleModuleConfigurationViewModel = new SingleModuleConfigurationViewModel();
            CurrentConfigurations = new SafeObservableCollection<ModuleBaseViewModel>();
            AddDeviceCommand = new RelayCommand(AddDevice);
            AddModuleCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(AddModule);
            RemoveObjectCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RemoveConfigurationObject);
            RequestFetchForTargetCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestFetchFromTarget);
            RequestFetchForAllCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestFetchFromAll);
            RequestWriteForTargetCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestWriteToTarget);
            RequestWriteForAllCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestWriteToAll);
            RequestForTargetImportCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestImportOperation);
            RequestForTargetExportCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestExportOperation);
            RequestConnectionChangeCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestConnectionChange);
            ExportModulesLabelsToFileCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(ExportModulesLabelsToFile);
            ImportModulesLabelsFromFileCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(ImportModulesLabelsFromFile);
            RequestForTargetResetConfigurationCommand = new ParameterizedRelayCommand<ModuleBaseViewModel>(RequestResetConfiguration);
        }

        /// <summary>
        /// Adds a module of the chosen type under the device that owns the current selection, not
        /// under the selected module itself. It needs a selection, which AddModule sets before the
        /// type is picked.
        /// </summary>
        public void OnModuleCreatorTypeSelected(ConfigurationObject chosenModule)
        {
            if (CurrentlySelected == null)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Błąd wewnętrzny aplikacji");
                return;
            }

            try
            {
                // A type missing from the database throws KeyNotFoundException, which is caught
                // below, and nothing is added.
                var newTypeInstance = ConfigurationObjectDatabase.GetModule(chosenModule.GetType());
                var highestTop = CurrentlySelected.GetHierarchyTop();
                // The next address is one above the highest address among the device's direct
                // children, or 1 for a device without children; children at 1, 2 and 5 give 6.
                newTypeInstance.Address = (byte)(highestTop.Children.Count > 0 ? highestTop.Children.Max(c => c.ConfObj.Address) + 1 : 1);
                AddConfigurationObject(newTypeInstance, CurrentlySelected.GetHierarchyTop());
            }
            catch (KeyNotFoundException)
            {
                return;
            }
        }

        public void OnDeviceCreatorTypeSelected(MLGBase e)
        {
            AddConfigurationObject(e);
        }

        public void OnNewConfigurationFetched(ConfigurationObject e)
        {
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "New device configuration fetched");
            // The detail view is cleared first. Adding the object then selects it, which requests
            // the detail view again for the new device, and finally a fetch of all its modules is
            // requested.
            ChangeViewModelRequest(this, null);
            var newModule = AddConfigurationObject(e);
            RequestFetchForAllCommand.Execute(newModule);
        }

        /// <summary>
        /// Raises OnDeselectionEvent for the module the detail view model still holds, then
        /// retargets it. When target is null the detail view is cleared but Module is left
        /// unchanged, so OnSelectionChangedEvent reports the old module.
        /// </summary>
        public void ChangeSelectedConfigurationTo(ModuleBaseViewModel target)
        {
            OnDeselectionEvent(this, _singleModuleConfigurationViewModel.Module);
            if (target != null)
            {
                CurrentDevice = target.GetHierarchyTop();
                _singleModuleConfigurationViewModel.Module = target;
                _singleModuleConfigurationViewModel.Device = target.GetHierarchyTop();
                _singleModuleConfigurationViewModel.Module.IsSelected = true;
                ChangeViewModelRequest(this, _singleModuleConfigurationViewModel);
            }
            else
            {
                ChangeViewModelRequest(this, null);
            }
            OnSelectionChangedEvent(this, _singleModuleConfigurationViewModel.Module);

        }

        public void RemoveConfigurationObject(ModuleBaseViewModel target)
        {
            // A null Parent marks a device in CurrentConfigurations. Removing a device moves the
            // selection to the first remaining device, or clears both selection and device when
            // none remain. A module is only detached from its parent, and the selection is left as
            // it is.
            if (target.Parent == null)
            {
                CurrentConfigurations.Remove(target);
                if (CurrentConfigurations.IsEmpty())
                {
                    CurrentlySelected = null;
                    CurrentDevice = null;
                }
                else
                {
                    CurrentlySelected = CurrentConfigurations.FirstOrDefault();
                }
            }
            else
            {
                target.Parent.RemoveChild(target);
            }
            // OnDeleted and ModuleRemoved run for both devices and modules.
            target.OnDeleted();

            ModuleRemoved(this, target);
        }

        public void RemoveAllConfigurationObjects()
        {
            // Iterates over a copy because each removal changes CurrentConfigurations. While
            // devices remain, every removal selects the first remaining one again, so the
            // selection passes through them before ending at null.
            var temp = new List<ModuleBaseViewModel>(CurrentConfigurations);
            CurrentDevice = null;
            CurrentlySelected = null;
            foreach (var j in temp)
            {
                RemoveConfigurationObject(j);
            }
            ChangeViewModelRequest(this, null);
        }

        /// <summary>
        /// Adds a device or other top-level object, builds view models for its direct children and
        /// selects the new entry. Returns null and adds nothing when no view model could be
        /// created.
        /// </summary>
        public ModuleBaseViewModel AddConfigurationObject(ConfigurationObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("Configuration to add cannot be null");

            var viewModel = CreateViewModel(obj);
            if (viewModel != null)
            {
                CurrentConfigurations.Add(viewModel);
                // The children are copied and the original list cleared, so each one is
                // re-attached through the two-argument overload. A child whose view model fails is
                // logged and is no longer listed under obj. Only direct children are walked here.
                var objChildren = new List<ConfigurationObject>(obj.Children);
                obj.Children.Clear();
                foreach (var child in objChildren)
                {
                    obj.Children.Remove(child);
                    if (AddConfigurationObject(child, viewModel) == null)
                    {
                        Reporter.LogError("Failed to add object of type " + child.GetType().Name + " to object " + obj.GetType().Name);
                    }
                }
                // The selection is set before OnCreated, so selection handlers see the device with
                // its children already attached.
                CurrentlySelected = viewModel;
                viewModel.OnCreated();
            }
            return viewModel;
        }

        public ModuleBaseViewModel AddConfigurationObject(ConfigurationObject obj, ModuleBaseViewModel targetParent)
        {
            // Devices may only be top-level. This check comes before the null checks, and a null
            // obj passes it.
            if (obj is MLGBase)
            {
                throw new ArgumentException("Can't add mllg device as child to another parent");
            }
            var newConfig = obj ?? throw new NullReferenceException("ConfigurationObject was null");
            var parent = targetParent ?? throw new NullReferenceException("Parent view model was null");
            var viewModel = CreateViewModel(newConfig);
            if (viewModel != null)
            {
                parent.AddChild(viewModel);
                // The detail view model is replaced so that it refers to the new module's device
                // while keeping the selected module; the new module is not selected.
                _singleModuleConfigurationViewModel = new SingleModuleConfigurationViewModel() { Device = targetParent, Module = _singleModuleConfigurationViewModel.Module };
                viewModel.OnCreated();
            }
            return viewModel;
        }


        /// <summary>
        /// Creates the view model type registered for the object's type, passing obj to its
        /// constructor. Any failure shows the device or module error to the user, logs the cause by
        /// exception type and returns null, which both AddConfigurationObject overloads treat as
        /// failure.
        /// </summary>
        private ModuleBaseViewModel CreateViewModel(ConfigurationObject obj)
        {
            try
            {
                return (ModuleBaseViewModel)Activator.CreateInstance(ViewModelDatabase.GetViewModelType(obj), obj);
            }
            catch (Exception ex)
            {
                if (obj is MLGBase)
                    Reporter.Status(APPLICATION_STATUS.ERROR, string.Format("{0} {1}", UserMessages.AddDeviceFailed, obj.Name));
                else
                    Reporter.Status(APPLICATION_STATUS.ERROR, string.Format("{0} {1}", UserMessages.AddModuleFailed, obj.Name));
                if (ex is ArgumentNullException ex1)
                {
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, string.Format("ViewModel creation failed, reference null, obj = {0} parameName = {1}", obj.GetType(), ex1.ParamName));
                }
                else if (ex is System.Reflection.TargetInvocationException)
                {
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, string.Format("ViewModel creation failed, constructor threw exception, obj = {0}", obj.GetType()));
                }
                else if (ex is MissingMethodException)
                {
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, string.Format("ViewModel creation failed, no public constructor for {0}", obj.GetType()));
                }
                else if (ex is KeyNotFoundException)
                {
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, string.Format("ViewModel creation failed, key not found in viewmodels dictionary {0}", obj.GetType()));
                }
                else
                {
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, string.Format("ViewModel creation failed, {0}, exception {1}", obj.GetType(), ex.GetType().Name));
                }
                return null;
            }

        }

        /// <summary>
        /// This and the Request methods below only raise an event; reading, writing and file
        /// handling are left to the subscribers. Requests without a file pass null as the path.
        /// </summary>
        private void RequestResetConfiguration(ModuleBaseViewModel target)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.LOAD_DEFAULT_MODULE, target, null));
        }

        private void RequestFetchFromTarget(ModuleBaseViewModel target)
        {
            IO_OperationRequest(this, new IO_OperationRequest(IO_OPERATION.FETCH, target));
        }

        private void RequestFetchFromAll(ModuleBaseViewModel targetParent)
        {
            IO_OperationRequest(this, new IO_OperationRequest(IO_OPERATION.FETCH_ALL, targetParent));
        }

        private void RequestWriteToTarget(ModuleBaseViewModel target)
        {
            IO_OperationRequest(this, new IO_OperationRequest(IO_OPERATION.WRITE, target));
        }

        private void RequestWriteToAll(ModuleBaseViewModel targetParent)
        {
            IO_OperationRequest(this, new IO_OperationRequest(IO_OPERATION.WRITE_ALL, targetParent));
        }

        private void RequestImportOperation(ModuleBaseViewModel target)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.IMPORT, target, null));
        }

        private void RequestExportOperation(ModuleBaseViewModel target)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.EXPORT, target, null));
        }

        private void RequestConnectionChange(ModuleBaseViewModel target)
        {
            RequestChangeTargetConnection(this, target);
        }

        private void ExportModulesLabelsToFile(ModuleBaseViewModel target)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.EXPORT_LABELS_TO_FILE, target, null));
        }

        private void ImportModulesLabelsFromFile(ModuleBaseViewModel target)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.IMPORT_LABELS_FROM_FILE, target, null));
        }

        /// <summary>
        /// Carries the chosen file path along with the module the file is imported into.
        /// </summary>
        public void ImportFileToTarget(ModuleBaseViewModel target, string filePath)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.IMPORT_FROM_FILE, target, filePath));
        }

        /// <summary>
        /// Sends only the path, with a null target module.
        /// </summary>
        public void OpenNewConfigurationFromFile(string configurationFilePath)
        {
            FileOperationRequest(this, new FileOperationRequest(FILE_OPERATION.LOAD_FROM_FILE, null, configurationFilePath));
        }

        /// <summary>
        /// Only selects the target; OnModuleCreatorTypeSelected later reads this selection to find
        /// the device the new module goes under.
        /// </summary>
        private void AddModule(ModuleBaseViewModel _target)
        {
            CurrentlySelected = _target;
        }

        private void AddDevice()
        {

        }

        /// <summary>
        /// Runs before the new value is stored, while the detail view model still refers to the old
        /// module, and clears that module's IsSelected flag.
        /// </summary>
        private void OnConfigurationSelectionChangePreview()
        {
            if (_singleModuleConfigurationViewModel.Module != null)
            {
                _singleModuleConfigurationViewModel.Module.OnDeselected();
                _singleModuleConfigurationViewModel.Module.IsSelected = false;
            }
        }
    }
}
