/*
 * Code-behind for a Modbus events panel that keeps the DataContext's ModbusEventsController. It
 * starts reading service counters when the counters expander opens and fetches the chosen number
 * of events on Enter. A row-details close button clears the enclosing grid's selection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxvoNix.ViewModels.Events.Controllers;

namespace IxvoNix.WPF.Views.Other
{
    /// <summary>
    /// Interaction logic for ModbusEventsManager.xaml
    /// </summary>
    public partial class ModbusEventsManager : UserControl
    {
        public ModbusEventsManager()
        {
            InitializeComponent();
            DataContextChanged += EventsManagerView_DataContextChanged;
        }

        private ModbusEventsController _eventController;

        private void CountersTableExpander_Expanded(object sender, RoutedEventArgs e)
        {
            if (_eventController != null)
            {
                // Not awaited, so the expander opens before the counters arrive. Nothing is read
                // when the DataContext is not a ModbusEventsController.
                _eventController.ReadServiceCountersCommand.ExecuteAsync();
            }
        }

        private void EventsManagerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _eventController = e.NewValue as ModbusEventsController;
        }

        private void CloseRowDetailsButtonClick(object sender, RoutedEventArgs e)
        {
            // Clears the selection of the nearest DataGrid above the clicked button.
            this.FindParent<DataGrid>(sender as Button).SelectedIndex = -1;
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first ancestor of type T.
        /// The child itself is never tested.
        /// </summary>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject is T t)
            {
                return t;
            }

            return FindParent<T>(parentObject);
        }

        private void NumberOfEventsToFetchUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // A null Value is sent as 0.
                var num = NumberOfEventsToFetchUpDown.Value.GetValueOrDefault();
                _eventController.FetchNumberOfEventsCommand.Execute(num);
            }
        }
    }
}
