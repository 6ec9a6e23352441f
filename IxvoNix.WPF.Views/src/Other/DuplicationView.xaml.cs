/*
 * Window code-behind that lets a user build a list of track duplications, either by dragging rows
 * from a search-result grid onto a duplications grid or by pressing an add button. In both cases
 * each TrackDuplication is passed to the manager's AddTrackDuplicationCommand. The manager is
 * taken from the DataContext both when it changes and on Loaded. On Loaded, the window's Tag, if
 * it is a ConfigurationObject, also decides whether the negation column is shown. A drag records
 * the dragged item's type in _dragDropType for the drop handler and resets it when the drag ends,
 * and finishing a cell edit asks the manager to rematch duplications with tracks.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.WPF.Views.Other
{
    /// <summary>
    /// Interaction logic for DuplicationView.xaml
    /// </summary>
    public partial class DuplicationView : Window
    {
        private const string NEGATION_VISIBILITY_PROGRAM_VERSION = "2021-03-15";
        private readonly Type DRAG_DATA_TYPE = typeof(TrackDuplication);

        private ITracksDuplicationManager _manager;
        /// <summary>
        /// Type the drop handler looks for: it holds the dragged item's type only while a drag from
        /// the search grid is in progress, and typeof(object) otherwise.
        /// </summary>
        private Type _dragDropType = typeof(object);

        public DuplicationView()
        {
            InitializeComponent();
            DuplicationDataGrid.AllowDrop = true;

            SearchResultDataGrid.PreviewMouseLeftButtonDown += SearchResultGrid_PreviewMouseLeftButtonDown;
            DuplicationDataGrid.Drop += DuplicationsGrid_Drop;

            DataContextChanged += LogicalPointsView_DataContextChanged;
            // Rows can be added by hand only when the current access level compares greater than
            // ADMIN in the ACCESS_LEVEL ordering.
            DuplicationDataGrid.CanUserAddRows = AccessControl.GetCurrentAccessLevel() >
                ACCESS_LEVEL.ADMIN;

            this.Loaded += DuplicationView_Loaded;
        }

        private void DuplicationView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                // Set here as well as in the DataContextChanged handler, so a DataContext assigned
                // before that handler was attached still reaches _manager.
                _manager = DataContext as ITracksDuplicationManager;
                // Without a ConfigurationObject in Tag, the negation column keeps whatever
                // visibility it already has.
                if (Tag is ConfigurationObject conf)
                {
                    // The constant is parsed with the exact yyyy-MM-dd pattern. The column shows
                    // when the user passes the SERVICE check or the configuration's program
                    // version is strictly later than the parsed date.
                    var date = DateTime.ParseExact(NEGATION_VISIBILITY_PROGRAM_VERSION, "yyyy-MM-dd",
                        System.Globalization.CultureInfo.CurrentCulture);
                    NegationColumn.Visibility =
                        AccessControl.Check(ACCESS_LEVEL.SERVICE) || conf.ProgramVersion > date
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                }
            }
        }

        private void LogicalPointsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is ignored, so the previous manager stays in use.
            if (e.NewValue != null)
            {
                _manager = e.NewValue as ITracksDuplicationManager;
            }
        }

        private void DuplicationsGrid_Drop(object sender, DragEventArgs e)
        {
            // Outside a search-grid drag, _dragDropType is typeof(object), so the lookup is for
            // that type rather than for a row type.
            if (e.Data.GetDataPresent(_dragDropType))
            {
                // Only a TrackDuplication is added, and only when a manager exists; otherwise the
                // event stays unhandled.
                if (e.Data.GetData(_dragDropType) is TrackDuplication logicPointDefinition && _manager != null)
                {
                    _manager.AddTrackDuplicationCommand.Execute(logicPointDefinition);
                    e.Handled = true;
                }
            }
        }

        private void SearchResultGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (DataGrid) sender;

            var row = ItemsControl.ContainerFromElement(grid, e.OriginalSource as System.Windows.DependencyObject) as DataGridRow;
            if (row != null)
            {
                row.IsSelected = true;
                // DoDragDrop blocks until the drag ends, so the drop handler runs while
                // _dragDropType still holds the row's type. The reset afterwards also covers drags
                // that end without a drop.
                _dragDropType = row.DataContext.GetType();
                DragDrop.DoDragDrop(SearchResultDataGrid, row.DataContext, DragDropEffects.Link);
                _dragDropType = typeof(object);
            }
        }

        private void AddDuplicationPointButton_Click(object sender, RoutedEventArgs e)
        {
            // OfType skips selected items that are not TrackDuplication, and ToList copies the
            // selection before any command runs.
            var duplicationsToAdd = SearchResultDataGrid.SelectedItems.OfType<TrackDuplication>().ToList();
            foreach (var duplication in duplicationsToAdd)
            {
                // Relies on a manager having been taken from the DataContext.
                _manager.AddTrackDuplicationCommand.Execute(duplication);
            }
        }

        #region Window Actions

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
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

        /// <summary>
        /// Shows exactly one of the maximize and restore buttons, matching the current WindowState
        /// whatever changed it.
        /// </summary>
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

        /// <summary>
        /// Fires once per cell edit, whether the edit is committed or cancelled.
        /// </summary>
        private void DuplicationDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Queued so it runs after the edited value is committed to the row item.
            Dispatcher.BeginInvoke(new Action(() => _manager.MatchDuplicationsWithTracks()));
        }
    }
}
