/*
 * Password-change window that its view model can close: when a ChangePasswordViewModel becomes the
 * DataContext, the window hands it a CloseAction that calls Close on this window.
 */
using System.Timers;
using System.Windows;
using IxvoNix.ViewModels.Concrete;

namespace IxvoNix.WPF.Views
{
	/// <summary>
	/// Interaction logic for ChangePasswordView.xaml
	/// </summary>
	public partial class ChangePasswordView : Window
	{
		public ChangePasswordView()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;


		}


		public void WindowClose(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChangePasswordViewModel passwordVm = this.DataContext as ChangePasswordViewModel;
			// A null DataContext or one of any other type is ignored, so CloseAction stays unset.
			if (passwordVm != null)
				passwordVm.CloseAction = (() =>


				{
					Close();
				});
		}
	}

}
