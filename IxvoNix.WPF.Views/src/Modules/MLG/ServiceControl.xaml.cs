/*
 * Handles the service buttons of the MLG module, using the MLGViewModel taken from the data
 * context. Each reset handler asks for confirmation in a Yes/No box and then starts an
 * asynchronous reset command on that view model. The refresh button does not use that view model;
 * it finds the EditorViewModel of the enclosing window instead.
 */
namespace IxvoNix.WPF.Views.Modules.MLG
{
	using IxvoNix.ViewModels;
	using IxvoNix.ViewModels.Concrete.Modules.MLG;
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public partial class ServiceControl : System.Windows.Controls.UserControl
	{
		#region Fields

		private MLGViewModel _viewModel;

		#endregion

		#region Constructor

		public ServiceControl()
		{
			this.InitializeComponent();

			this.DataContextChanged += this.ServiceControl_DataContextChanged;
		}
		#endregion
		#region Eventhandlers



		void ServiceControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A null context clears the view model; any other context that is not an MLGViewModel
			// throws here rather than leaving a stale view model.
			_viewModel = e.NewValue == null ? null : e.NewValue as MLGViewModel ?? throw new ArgumentException("Invalid view model type.");
		}


		private void ResetMlgButton_Click(object sender, RoutedEventArgs e)
		{
			// Only a Yes answer starts the reset; No or closing the box does nothing.
			if (this.ShowResetDialogAndGetConfirmation())
				_viewModel.RequestResetModuleCommand.ExecuteAsync(_viewModel.ConfObj);
		}

		private void ResetWorldWindowButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.ShowResetDialogAndGetConfirmation())
				_viewModel.RequestResetWorldWindowCommand.ExecuteAsync();
		}

		/// <summary>
		/// Resets the configuration object bound to the pressed element, not the view model's
		/// ConfObj, and runs on preview mouse-down, before any click.
		/// </summary>
		private void ResetModuleButton_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.ShowResetDialogAndGetConfirmation())
			{
				// If the element's context is not a ConfigurationObject, conf is null and the
				// command still receives it.
				var conf = (sender as System.Windows.FrameworkElement).DataContext as IxvoNix.Core.ConfigurationObject;
				_viewModel.RequestResetModuleCommand.ExecuteAsync(conf);
			}
		}
		#endregion

		#region Private methods

		private bool ShowResetDialogAndGetConfirmation()
		{
			// No is the default result, so pressing Enter at once declines the reset.
			return MessageBox.Show("Ta operacja spowoduje reset modułu. Kontynuować?",
				"Reset modułu",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No) == MessageBoxResult.Yes;
		}

		#endregion

        private void RefreshConfigurationButtonClick(object sender, RoutedEventArgs e)
        {
			// Climbs the visual tree to the parent Window; without one, or when its context is not
			// an EditorViewModel, nothing is refreshed.
			var editorVM = global::Common.Library.VisualHelper.FindParent<Window>(sender as FrameworkElement)?.DataContext as EditorViewModel;

			if(editorVM != null)
            {
				editorVM.ServiceViewModel.ResetCurrentConfigurationCommand.ExecuteAsync();
			}
        }
    }
}
