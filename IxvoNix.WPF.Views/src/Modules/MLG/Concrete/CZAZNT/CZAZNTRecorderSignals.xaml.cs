/*
 * Code-behind for a window that moves recorder signals from SearchResultGrid into SignalsGrid. A
 * row can be dragged onto SignalsGrid, or the selected rows can be added in bulk with a button,
 * and both routes end in the view model's AddSignalsCommand. The view model is captured into
 * _manager when DataContext changes, and the drop and button handlers depend on it. The window
 * also closes on Escape and drives its own minimize, maximize/restore and close caption buttons,
 * keeping the maximize and restore buttons in step with WindowState.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Recorders;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTRecorderSignals.xaml
    /// </summary>
    public partial class CZAZNTRecorderSignals
    {
        #region Fields

        /// <summary>
        /// Assigned only when the new DataContext is a RecorderSignalsViewModel, so a later
        /// DataContext of another type, or null, leaves the previous view model in place.
        /// </summary>
        private RecorderSignalsViewModel _manager;

        #endregion

        #region CTORs

        public CZAZNTRecorderSignals()
        {
            InitializeComponent();

            // Without AllowDrop, WPF never raises Drop on SignalsGrid, and dragging rows there
            // would do nothing.
            SignalsGrid.AllowDrop = true;

            // The preview (tunneling) event is used so the drag can start on mouse-down before the
            // grid's own bubbling click handling runs.
            SearchResultGrid.PreviewMouseLeftButtonDown += SearchResultGrid_PreviewMouseLeftButtonDown;
            SignalsGrid.Drop += SignalsGrid_Drop;
            DataContextChanged += CZAZNTRecorderSignals_DataContextChanged;
            KeyDown += CZAZNTRecorderSignals_KeyDown;
        }

        #endregion

        #region Methods

        private void CZAZNTRecorderSignals_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void CZAZNTRecorderSignals_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Values that do not match, including null, are ignored rather than clearing _manager.
            if(e.NewValue is RecorderSignalsViewModel manager)
            {
                _manager = manager;
            }
        }

        private void SignalsGrid_Drop(object sender, DragEventArgs e)
        {
            // The drag started from SearchResultGrid carries the row's DataContext, so the drop is
            // accepted only when that item is stored under the RecorderSignal format.
            if(e.Data.GetDataPresent(typeof(RecorderSignal)))
            {
                if(e.Data.GetData(typeof(RecorderSignal)) is RecorderSignal selectedSignal)
                {
                    _manager.AddSignalsCommand.Execute(selectedSignal.AsEnumerable());
                    // Handled is set only after the command runs, so drops that carry no signal
                    // are left unhandled.
                    e.Handled = true;
                }
            }
        }

        private void SearchResultGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            // ContainerFromElement walks up from the clicked element to its DataGridRow; clicks on
            // headers or empty grid space give no row and start no drag.
            if(ItemsControl.ContainerFromElement(dg, e.OriginalSource as DependencyObject) is DataGridRow row)
            {
                row.IsSelected = true;
                // DoDragDrop blocks until the drag ends; the row is selected first so the
                // highlighted row matches the item being dragged.
                DragDrop.DoDragDrop(SearchResultGrid, row.DataContext, DragDropEffects.Link);
            }
        }

        private void AddSignalButton_Click(object sender, RoutedEventArgs e)
        {
            // The capacity is sized to the selection, and items that are not RecorderSignal
            // instances are skipped.
            List<RecorderSignal> signals = new List<RecorderSignal>(SearchResultGrid.SelectedItems.Count);

            foreach(object item in SearchResultGrid.SelectedItems)
            {
                RecorderSignal signal = item as RecorderSignal;
                if(signal != null)
                {
                    signals.Add(signal);
                }
            }

            // With an empty selection the command is never called, so it never receives an empty
            // list.
            if(signals.Count > 0)
            {
                _manager.AddSignalsCommand.Execute(signals);
            }
        }

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
            => WindowState = WindowState.Minimized;

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if(WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
            => Close();

        /// <summary>
        /// StateChanged fires however the state changes, not only through the caption buttons, so
        /// the button visibility always follows WindowState.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
            => RefreshMaximizeRestoreButton();

        private void RefreshMaximizeRestoreButton()
        {
            // Exactly one of the two buttons is visible at a time: restore while maximized,
            // maximize otherwise.
            if(WindowState == WindowState.Maximized)
            {
                maximizeButton.Visibility = Visibility.Collapsed;
                restoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                maximizeButton.Visibility = Visibility.Visible;
                restoreButton.Visibility = Visibility.Collapsed;
            }
        }

        #endregion
    }
}
