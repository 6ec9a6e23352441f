/*
 * Window code-behind for building logical-point duplications. A LogicPointDefinition reaches the
 * manager's AddLogicPointDuplicationCommand in two ways: by dragging a row from the search grid
 * onto the logic points grid, or by selecting rows and pressing the add button. The manager comes
 * from the DataContext. When a row edit ends, the edited duplication is replaced using the number
 * typed into it, either by the matching definition or else by a bare duplication holding only that
 * number. Escape closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.WPF.Views.Other
{
    /// <summary>
    ///     Interaction logic for LogicalPointsView.xaml
    /// </summary>
    public partial class LogicalPointsView : Window
    {
        /// <summary>
        /// Drops are matched against this fixed type.
        /// </summary>
        private readonly Type DRAG_DATA_TYPE = typeof(LogicPointDefinition);
        private ILogicPointsDuplicationManager manager;

        public LogicalPointsView()
        {
            InitializeComponent();
            LogicPointsGrid.AllowDrop = true;

            SearchResultGrid.PreviewMouseLeftButtonDown += SearchResultGrid_PreviewMouseLeftButtonDown;
            LogicPointsGrid.Drop += LogicPointsGrid_Drop;

            DataContextChanged += LogicalPointsView_DataContextChanged;
            // Manual row entry requires an access level greater than ADMIN.
            LogicPointsGrid.CanUserAddRows = AccessControl.GetCurrentAccessLevel() >
                                             ACCESS_LEVEL.ADMIN;
        }

        private void LogicalPointsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // A null DataContext leaves the previous manager in place.
                manager = e.NewValue as ILogicPointsDuplicationManager;
            }
        }

        private void LogicPointsGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DRAG_DATA_TYPE))
            {
                // The add command receives the dropped definition and the event is marked handled;
                // any other data falls through unhandled.
                var logicPointDefinition = e.Data.GetData(DRAG_DATA_TYPE) as LogicPointDefinition;
                if (logicPointDefinition != null)
                {
                    manager.AddLogicPointDuplicationCommand.Execute(logicPointDefinition);
                    e.Handled = true;
                }
            }
        }

        private void SearchResultGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (DataGrid) sender;

            // ContainerFromElement maps the clicked element to its row. Clicks that land outside a
            // row start no drag.
            var row = ItemsControl.ContainerFromElement(grid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row != null)
            {
                row.IsSelected = true;
                // Blocks until the drag ends and offers the row's item with the Link effect.
                DragDrop.DoDragDrop(SearchResultGrid, row.DataContext, DragDropEffects.Link);
            }
        }

        #region Window Actions

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            RefreshMaximizeRestoreButton();
        }

        private void RefreshMaximizeRestoreButton()
        {
            if (WindowState == WindowState.Maximized)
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

        private void AddLogicPointsButton_Click(object sender, RoutedEventArgs e)
        {
            // Only LogicPointDefinition items are taken from the selection, which is copied to a
            // list before any command runs.
            var pointsToAdd = SearchResultGrid.SelectedItems.OfType<LogicPointDefinition>().ToList();
            foreach (var logicPointDefinition in pointsToAdd)
            {
                manager.AddLogicPointDuplicationCommand.Execute(logicPointDefinition);
            }
        }

        private void ParentView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void LogicPointsGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Rows bound to anything other than a LogicalPointDuplication are left as they are.
            var duplicationRow = e.Row.DataContext as LogicalPointDuplication;
            if (duplicationRow != null)
            {
                var targetNumber = duplicationRow.Number;

                // The edited row is removed first, so only the number the user typed decides what
                // takes its place.
                manager.CurrentDuplications.Remove(duplicationRow);

                // Example: a row edited to Number 12 is handed to the add command as the
                // definition numbered 12. If no definition has Number 12, a new duplication with
                // Number 12 and no other data is appended instead.
                var definition =
                    manager.CurrentDefinitions.FirstOrDefault(x => x.Number == targetNumber);
                if (definition != null)
                {
                    manager.AddLogicPointDuplicationCommand.Execute(definition);
                }
                else
                {
                    manager.CurrentDuplications.Add(new LogicalPointDuplication
                    {
                        Number = duplicationRow.Number
                    });
                }
            }
        }
    }
}
