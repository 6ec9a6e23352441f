/*
 * Lets the user choose which tracks the view model's current LED duplicates. When the grid loads,
 * it preselects the tracks already in the LED's TrackSignalDuplications. Selecting rows queues
 * AddTrackCommand for each selected track. Both grid handlers use ConcreteViewModel, which is read
 * from DataContext and cached.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.ViewModels.Concrete.Modules.MLC;

namespace IxvoNix.WPF.Views.Modules.MLC

{
    /// <summary>
    /// Interaction logic for DuplicationView.xaml
    /// </summary>
    public partial class DuplicationView : Window
    {
        public DuplicationViewModel ConcreteViewModel;
        public DuplicationView()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(DuplicationView_DataContextChanged);
        }

        private void DuplicationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A DataContext of another type leaves the previous view model in place, while a
                // null DataContext sets it to null.
                ConcreteViewModel = (DuplicationViewModel)DataContext;
            }
            catch (InvalidCastException)
            {
            }

        }
        private void DuplicationDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            var selected = dataGrid.SelectedItems;

            // The selected tracks join the LED's duplications; AddTrack skips those already there.
            // AddTrack takes the track out of the grid's list, so it runs after this selection
            // change is over.
            var tracks = selected.OfType<TrackBase>().ToList();
            // ForEach hands each track to Execute in turn during a later dispatcher pass.
            Dispatcher.BeginInvoke(new Action(() => tracks.ForEach(ConcreteViewModel.AddTrackCommand.Execute)));
        }
        private void DuplicationDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < DuplicationDataGrid.Items.Count; i++)
            {
                var item = (TrackBase)DuplicationDataGrid.Items[i];
                var led = ConcreteViewModel.CurrentLED;
                
                // A track matches an existing duplication only when both its own address and its
                // parent's address equal the entry's addresses.
                if (((IUsesTrackDuplication)led.RepresentedLED).TrackSignalDuplications.Any(
                    x => x.Address == item.Address && x.ParentAddress == item.Parent.Address))
                {
                    DuplicationDataGrid.SelectedItems.Add(DuplicationDataGrid.Items[i]);
                }
            }
        }

        private void AddNewDuplicationButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
