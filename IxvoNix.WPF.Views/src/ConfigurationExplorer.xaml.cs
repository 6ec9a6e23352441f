/*
 * Code-behind for a tree-based explorer over a ConfigurationExplorerViewModel. When the view model
 * reports that its add-module or add-device command ran, it opens the matching modal dialog, and
 * it forwards tree selection to the view model. A file dropped on a module item is imported into
 * that module, while a file dropped on the container opens a new configuration. Pressing the left
 * button with left Ctrl or left Shift held writes a configuration to a temp file and starts a file
 * drag out of the control. The handlers rely on _viewModel having been cached in
 * OnDataContextChanged.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.FileHandlers.Writing;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.ViewModels;
using System.IO;
using System.Collections;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationExplorer.xaml
    /// </summary>
    public partial class ConfigurationExplorer : UserControl
    {
        private ConfigurationExplorerViewModel _viewModel;
        public ConfigurationExplorer()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            // A non-null context of another type makes this cast yield null, and the subscriptions
            // below then throw.
            _viewModel = DataContext as ConfigurationExplorerViewModel;
            _viewModel.AddModuleCommand.CommandExecuted += OnAddModuleCommandExecuted;
            _viewModel.AddDeviceCommand.CommandExecuted += OnAddDeviceCommandExecuted;
        }

        private void OnAddModuleCommandExecuted(object sender, EventArgs e)
        {
            // ShowDialog blocks until the dialog closes. The dialog's view model gets the current
            // device's ConfObj and the callback to invoke with the chosen creator type, so
            // CurrentDevice must be set.
            new AddModuleView()
            {
                DataContext = new AddModuleViewModel(_viewModel.CurrentDevice.ConfObj, _viewModel.OnModuleCreatorTypeSelected)
            }.ShowDialog();
        }

        private void OnAddDeviceCommandExecuted(object sender, EventArgs e)
        {
            new AddDeviceView()
            {
                DataContext = new AddDeviceViewModel(_viewModel.OnDeviceCreatorTypeSelected)
            }.ShowDialog();
        }

        private void MainModuleTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null new value keeps the previous selection, while a selected item that is not a
            // ModuleBaseViewModel sets CurrentlySelected to null.
            if (e.NewValue != null)
                _viewModel.CurrentlySelected = e.NewValue as ModuleBaseViewModel;
        }

        private void ModuleItem_Drop(object sender, DragEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ModuleBaseViewModel moduleView && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first path of a multi-file drop is imported. Setting Handled keeps
                // ancestor Drop handlers from also acting on the same drop.
                var filepath = (e.Data.GetData(DataFormats.FileDrop) as IEnumerable<string>).FirstOrDefault();
                if (string.IsNullOrEmpty(filepath))
                    return;
                _viewModel.ImportFileToTarget(moduleView, filepath);
                e.Handled = true;
            }
        }

        private void MainConfExplorerContainer_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped path is opened, and a missing or empty path is ignored.
                var filepath = (e.Data.GetData(DataFormats.FileDrop) as IEnumerable<string>).FirstOrDefault();
                if (string.IsNullOrEmpty(filepath))
                    return;
                _viewModel.OpenNewConfigurationFromFile(filepath);
                e.Handled = true;
            }
        }

        private void ModuleItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed 
                && ((sender as FrameworkElement)?.DataContext is ModuleBaseViewModel moduleView))
            {
                // Left Ctrl writes the whole hierarchy, starting from the root of the module's
                // ConfObj. Left Shift alone first moves to the top module view and writes only
                // that configuration. With both keys held, Shift picks the top view and Ctrl still
                // writes from the root. The right-side modifier keys are not checked.
                var isWholeTree = Keyboard.IsKeyDown(Key.LeftCtrl);
                var isTreeTop = Keyboard.IsKeyDown(Key.LeftShift);
                var copyWholeConfig = isWholeTree || isTreeTop;
                if (copyWholeConfig)
                {
                    if(isTreeTop)
                        moduleView = moduleView.GetHierarchyTop();

                    // Example: a configuration named "Pump" dragged on 3 March 2024 becomes
                    // "PUMP_2024_03_05.talmeren" in the temp folder, so drags of the same name on one
                    // day reuse one file.
                    var safeName = string.Join("_", moduleView.ConfObj.Name.ToUpper().Split(Path.GetInvalidFileNameChars()));
                    var filepath = Path.Combine(Path.GetTempPath(), $"{safeName}_{DateTime.Now:yyyy_MM_dd}.talmeren");
                    // Any same-named file from the same day is removed before the writer creates
                    // it anew.
                    File.Delete(filepath);

                    bool successfullyCreated = false;
                    if (isWholeTree)
                    {               
                        var rootConfigurationObj = moduleView.ConfObj.GetHierarchyTop();
                        successfullyCreated = ConfigurationWriterService.Get(rootConfigurationObj).Write(rootConfigurationObj, filepath);
                    }
                    else
                    {
                        var configurationObj = moduleView.ConfObj;
                        successfullyCreated = ConfigurationWriterService.Get(configurationObj).WriteSingle(configurationObj, filepath);
                    }

                    // If writing fails, no drag starts and the event is left unhandled, so it
                    // continues routing as usual.
                    if (successfullyCreated)
                    {
                        // DoDragDrop blocks until the drop ends and offers the temp path to the
                        // target as a FileDrop copy.
                        DragDrop.DoDragDrop(this, new DataObject(DataFormats.FileDrop, new[] { filepath }), DragDropEffects.Copy);
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
