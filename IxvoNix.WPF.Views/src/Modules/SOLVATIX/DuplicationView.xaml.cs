using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;

namespace IxvoNix.WPF.Views.Modules.SOLVATIX
{
	/// <summary>
	/// Interaction logic for DuplicationView.xaml
	/// </summary>
	public partial class DuplicationView : Window
	{

		/// <summary>
		/// Stays null until the data context is a DuplicationViewModel.
		/// </summary>
		public DuplicationViewModel ConcreteViewModel;
		public DuplicationView()
		{
			InitializeComponent();
			DataContextChanged += DuplicationView_DataContextChanged;
		}

		private void DuplicationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{

			try
			{
				// A data context of another type is ignored and keeps the previous view model.
				ConcreteViewModel = (DuplicationViewModel)DataContext;
			}
			catch (InvalidCastException)
			{
			}
		}

		private void DuplicationDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			IList selectedItems = ((DataGrid)sender).SelectedItems;

			// The selected tracks join the current track's duplications; AddTrack skips those
			// already there. It takes them out of the grid's list, so it runs after this selection
			// change is over.
			var tracks = selectedItems.OfType<TrackDuplication>().ToList();
			Dispatcher.BeginInvoke(new Action(() => tracks.ForEach(ConcreteViewModel.AddTrackDuplicationCommand.Execute)));
		}

		private void DuplicationDataGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// Preselects rows already recorded as duplications of the current track. This needs
			// the view model to be set and every row to be a TrackDuplication.
			for (int i = 0; i < DuplicationDataGrid.Items.Count; i++)
			{
				TrackDuplication item = (TrackDuplication)DuplicationDataGrid.Items[i];
				if (ConcreteViewModel.TracksDuplications.Any(x => x.Address == item.Address && x.ParentAddress == item.ParentAddress))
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
