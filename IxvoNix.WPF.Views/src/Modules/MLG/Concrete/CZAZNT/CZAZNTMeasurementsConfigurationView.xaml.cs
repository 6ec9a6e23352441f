/*
 * Code-behind for a window where the user chooses which measurements are configured. It reads the
 * selections of two data grids, one of available and one of configured measurements, and hands
 * them to MeasurementConfiguratorViewModel, which moves items between the lists, reorders them and
 * saves. The view model must be set as DataContext before any button is used, since every list
 * handler calls it. The window also drives its own minimize, maximize/restore and close buttons
 * and keeps the maximize and restore buttons in step with WindowState.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTMeasurementsConfigurationView.xaml
    /// </summary>
    public partial class CZAZNTMeasurementsConfigurationView : Window
    {
        private MeasurementConfiguratorViewModel _viewModel;
        public CZAZNTMeasurementsConfigurationView()
        {
            InitializeComponent();
            DataContextChanged += CZAZNTMeasurementsConfigurationView_DataContextChanged;
        }

        private void CZAZNTMeasurementsConfigurationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other type, including null when the DataContext is cleared, throws. Once
            // assigned, _viewModel is therefore always a MeasurementConfiguratorViewModel.
            _viewModel = e.NewValue as MeasurementConfiguratorViewModel ??
                throw new ArgumentException("Invalid type of view model for CZAZNTMeasurementsConfigurationView");
        }

        private void SaveConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            // Saving happens before Close, so this button commits the configuration, while the
            // close button below only closes the window without calling SaveConfiguration.
            _viewModel.SaveConfiguration();
            Close();
        }
        private void MoveToConfiguredButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied to an array before the view model moves anything, so the
            // view model gets a fixed set instead of a lazy walk over SelectedItems.
            var selectedInAvailable = ExtractSelectedMeasurementsFromDatagrid(AvailableDatagrid.SelectedItems).ToArray();
            _viewModel.MoveToConfigured(selectedInAvailable);
        }

        private void RemoveToConfiguredButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedInConfigured = ExtractSelectedMeasurementsFromDatagrid(ConfiguredDataGrid.SelectedItems).ToArray();
            _viewModel.MoveFromConfigured(selectedInConfigured);
        }

        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, or with a selected item that is not a CZAZNTMeasurement,
            // toMove is null and that null is passed on.
            var toMove = ConfiguredDataGrid.SelectedItem as CZAZNTMeasurement;
            _viewModel.MoveUpInConfigured(toMove);
        }

        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            var toMove = ConfiguredDataGrid.SelectedItem as CZAZNTMeasurement;
            _viewModel.MoveDownInConfigured(toMove);
        }

        /// <summary>
        /// Lazily filters a DataGrid's untyped SelectedItems down to the CZAZNTMeasurement entries,
        /// skipping any other item type instead of failing a cast.
        /// </summary>
        private IEnumerable<CZAZNTMeasurement> ExtractSelectedMeasurementsFromDatagrid(IList selectedItems)
        {
            foreach(var item in selectedItems)
            {
                if (item is CZAZNTMeasurement measurement)
                {
                    yield return measurement;
                }
            }
        }

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                return;
            }

            WindowState = WindowState.Maximized;
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on every WindowState change, whether it comes from the handlers above or from
        /// elsewhere, so the buttons follow each change.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            RefreshMaximizeRestoreButton();
        }

        /// <summary>
        /// Exactly one of the two buttons is visible: restore while the window is maximized, and
        /// maximize while it is Normal or Minimized.
        /// </summary>
        private void RefreshMaximizeRestoreButton()
        {
            if (WindowState == WindowState.Maximized)
            {
                maximizeButton.Visibility = Visibility.Collapsed;
                restoreButton.Visibility = Visibility.Visible;
                return;
            }

            maximizeButton.Visibility = Visibility.Visible;
            restoreButton.Visibility = Visibility.Collapsed;
        }
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridRow vBox)
            {
                if (vBox.DataContext is CZAZNTMeasurement measurement)
                {
                    // Double-clicking a row moves that single measurement, wrapped as a sequence,
                    // through the same MoveToConfigured that the move button uses. Rows whose
                    // DataContext is not a CZAZNTMeasurement are ignored.
                    _viewModel.MoveToConfigured(measurement.AsEnumerable());
                }
            }
            
        }
    }
}
