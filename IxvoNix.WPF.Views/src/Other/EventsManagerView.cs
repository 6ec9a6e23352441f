/*
 * Code-behind for an events panel that forwards user actions to the EventsController found in its
 * DataContext. Enter in the filter box runs the filter command, and Enter in the fetch box
 * requests that many events. Expanding the counters table reads service counters, but only on a
 * TALMEREN controller. Several filter drop-downs fill their lists on opening with the distinct
 * values of one field of the loaded TALMEREN event reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.EventReports;

namespace IxvoNix.WPF.Views.Other
{
    /// <summary>
    /// Interaction logic for EventsManagerView.xaml
    /// </summary>
    public partial class EventsManagerView : UserControl
    {
        public EventsManagerView()
        {
            InitializeComponent();
            // Turns on detailed WPF trace output, through PresentationTraceSources, for container
            // generation in the events list box.
            PresentationTraceSources.SetTraceLevel(EventsListBox.ItemContainerGenerator, PresentationTraceLevel.High);
            DataContextChanged += EventsManagerView_DataContextChanged;
            CountersTableExpander.Expanded += CountersTableExpander_Expanded;
        }

        /// <summary>
        /// Set on every DataContext change; it is null when the new DataContext is not an
        /// EventsController.
        /// </summary>
        private EventsController _eventController;

        /// <summary>
        /// Only the TALMEREN controller has service counters; for any other controller, expanding
        /// does nothing. ExecuteAsync is not awaited, so the expander opens before the counters
        /// arrive.
        /// </summary>
        private void CountersTableExpander_Expanded(object sender, RoutedEventArgs e)
        {
            if(_eventController is TALMERENEventsController talmerenEventsController){
                talmerenEventsController.ReadServiceCountersCommand.ExecuteAsync();
            }
        }

        private void EventsManagerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _eventController = e.NewValue as EventsController;
        }

        /// <summary>
        /// Cast throws if any event is not a TALMERENEventReport. The list is built again on each
        /// opening, so it always shows the values of the events loaded now.
        /// </summary>
        private void ModuleComboBox_DropDownOpened(object sender, EventArgs e)
        {
            ((ComboBox) sender).ItemsSource = _eventController.Events.Cast<TALMERENEventReport>().Select(x=>x.ModuleIdent).Distinct();
        }

        private void DPICombobox_DropDownOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same rebuild on opening as the module list, here over the distinct Fun values.
        /// </summary>
        private void FUNCombobox_DropDownOpened(object sender, EventArgs e)
        {
            ((ComboBox)sender).ItemsSource = _eventController.Events.Cast<TALMERENEventReport>().Select(x => x.Fun).Distinct();
        }

        /// <summary>
        /// Lists the distinct Code values of the events loaded now.
        /// </summary>
        private void INFCombobox_DropDownOpened(object sender, EventArgs e)
        {
             ((ComboBox)sender).ItemsSource = _eventController.Events.Cast<TALMERENEventReport>().Select(x => x.Code).Distinct();
        }

        private void SignatureCombobox_DropDownOpened(object sender, EventArgs e)
        {

        }

        private void EventNameComboBox_DropDownOpened(object sender, EventArgs e)
        {

        }

        private void FilterComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter triggers filtering, and the command gets a null parameter.
            if (e.Key == Key.Return){
                _eventController.FilterEventsCommand.Execute(null);
            }
        }

        private void NumberOfEventsToFetchUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // An empty up-down (null Value) is sent as 0.
                var num = NumberOfEventsToFetchUpDown.Value.GetValueOrDefault();
                _eventController.FetchNumberOfEventsCommand.Execute(num);
            }
        }

        /// <summary>
        /// Lists the distinct Source values, rebuilt on each opening.
        /// </summary>
        private void SourceComboBox_DropDownOpened(object sender, EventArgs e)
        {
            ((ComboBox) sender).ItemsSource = _eventController.Events.Cast<TALMERENEventReport>().Select(x => x.Source).Distinct();
        }
    }
}
