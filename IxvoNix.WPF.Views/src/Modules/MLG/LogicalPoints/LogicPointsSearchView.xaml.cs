/*
 * Hosts a window of logic point search results and passes chosen LogicPointDefinition items to the
 * view model's AddLogicPointsCommand. Points are added by double-clicking a row or by selecting
 * rows and pressing Add. The view model is captured whenever the data context changes. Escape or
 * the Close button closes the window.
 */
namespace IxvoNix.WPF.Views.Modules.MLG.LogicalPoints
{
	using IxvoNix.ViewModels.Concrete.Modules.MLG;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using global::Common.Library;
	using System.Linq;
	using IxvoNix.Core.ConcreteModels.MLG;
	public partial class LogicPointsSearchView : Window
	{
		#region Fields

		private LogicPointsSearchViewModel _vm;

		#endregion

		#region Constructor

		public LogicPointsSearchView()
		{
			this.InitializeComponent();

			this.DataContextChanged += this.LogicPointsSearchView_DataContextChanged;
		}

		#endregion

		#region Private methods
		private void LogicPointsSearchView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var vm = e.NewValue as LogicPointsSearchViewModel;

			// A null context or one of another type is ignored, so the last valid view model stays
			// in place.
			if (vm != null)
				_vm = vm;
		}

		private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			var dataGridRow = sender as DataGridRow;
			// Rows whose item is not a LogicPointDefinition do nothing.
			var logicPoint = dataGridRow?.DataContext as LogicPointDefinition;

			if (_vm != null && logicPoint != null)
				_vm.AddLogicPointsCommand.Execute(IEnumerableExtensions.AsEnumerable(logicPoint));
		}

		private void OnAddButtonClick(object sender, RoutedEventArgs e)
		{
			var selectedItems = new List<LogicPointDefinition>();

			foreach (var item in SearchResultGrid.SelectedItems)
            {
				// Selected items of other types are skipped; an empty selection still runs the
				// command with an empty list.
				var logicPoint = item as LogicPointDefinition;

				if (logicPoint != null)
					selectedItems.Add(logicPoint);
            }

			_vm.AddLogicPointsCommand.Execute(selectedItems);
		}

        private void LogicalPointsSearchWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys are left to normal handling.
            if (e.Key == Key.Escape)
			{
				Close();
			}
        }

		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		#endregion
	}
}
