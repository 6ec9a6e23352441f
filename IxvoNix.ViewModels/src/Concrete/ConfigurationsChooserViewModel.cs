/*
 * Backs a chooser that lists open configurations, recent connections and recent files, and hands
 * the picked item to its owner through callbacks. The recent lists are copied from Properties when
 * the chooser is built. Removing one of their entries writes a new list back to Properties, while
 * removing an open configuration is passed on to the remove callback.
 */
using IxvoNix.Core.DataIO.Connection;
using static IxvoNix.Core.Settings;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace IxvoNix.ViewModels.Concrete
{
    public class ConfigurationsChooserViewModel : ViewModelBase
    {
        public ObservableCollection<ModuleBaseViewModel> CurrentConfigurations { get; private set; }
        public ObservableCollection<DeviceConnection> LastConnections { get; private set; }
        public ObservableCollection<FileInfo> LastFiles { get; private set; }

        public ParameterizedRelayCommand<object> ChooseConfigurationCommand { get; }
        public ParameterizedRelayCommand<object> RemoveConfigurationCommand { get; }

        /// <summary>
        /// Supplied by the owner; loading and closing the actual configurations is left to these
        /// callbacks.
        /// </summary>
        private readonly Action<object> _callbackLoad;
        private readonly Action<object> _callbackRemove;

        public ConfigurationsChooserViewModel (IEnumerable<ModuleBaseViewModel> currentConfigurations, Action<object> callbackLoad, Action<object> callbackRemove)
        {
            CurrentConfigurations = new ObservableCollection<ModuleBaseViewModel> (currentConfigurations);
            LastConnections = new ObservableCollection<DeviceConnection> (Properties.LastConnections);
            LastFiles = new ObservableCollection<FileInfo> (Properties.LastFiles);

            ChooseConfigurationCommand = new ParameterizedRelayCommand<object> (ChooseConfiguration);
            RemoveConfigurationCommand = new ParameterizedRelayCommand<object> (RemoveConfiguration);

            _callbackLoad = callbackLoad;
            _callbackRemove = callbackRemove;
        }

        /// <summary>
        /// Dispatches on the runtime type. Removal matches by the type's Equals, and the remove
        /// callback or Properties update still runs even when the item was not in the collection.
        /// Properties is only assigned here; nothing in this method saves it.
        /// </summary>
        private void RemoveConfiguration (object choosenObject)
        {
            if (choosenObject is ModuleBaseViewModel bVModelTarget)
            {
                CurrentConfigurations.Remove (bVModelTarget);
                _callbackRemove (bVModelTarget);
            }
            else if (choosenObject is DeviceConnection deviceConnectionTarget)
            {
                LastConnections.Remove (deviceConnectionTarget);
                Properties.LastConnections = new List<DeviceConnection> (LastConnections);
            }
            else if (choosenObject is FileInfo fileInfoTarget)
            {
                LastFiles.Remove (fileInfoTarget);
                Properties.LastFiles = new List<FileInfo> (LastFiles);
            }
        }

        /// <summary>
        /// Any object that is not one of the three listed kinds is ignored.
        /// </summary>
        private void ChooseConfiguration (object choosenObject)
        {
            if (choosenObject is ModuleBaseViewModel || choosenObject is DeviceConnection || choosenObject is FileInfo)
            {
                _callbackLoad (choosenObject);
            }
        }
    }
}
