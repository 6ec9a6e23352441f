/*
 * Quick login window that focuses the password box once loaded. On Return it tries to log in the
 * fixed "service" user through AccessControl.Instance with the entered password. Success closes
 * the window and failure outlines the box in red.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxvoNix.Core;

namespace IxvoNix.WPF.Views
{
	/// <summary>
	/// Interaction logic for QuickLoginWindow.xaml
	/// </summary>
	public partial class QuickLoginWindow : Window
	{
		public QuickLoginWindow()
		{
			InitializeComponent();
			KeyDown += OnKeyPressed;
			Loaded += OnWindowLoaded;
		}

		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			PasswordBox.Focus();
		}

		private void OnKeyPressed(object sender, KeyEventArgs e)
		{
			// All keys other than Return are ignored.
			if (e.Key == Key.Return)
			{
				if (AccessControl.Instance.LogIn("service", PasswordBox.SecurePassword))
				{
					Close();
				}
				else
					IndicateError();
			}
		}

		private void IndicateError()
		{
			// Nothing here resets this border, so it stays red while the user retypes.
			PasswordBox.BorderBrush = Brushes.Red;
			PasswordBox.BorderThickness = new Thickness(2);


		}
	}

}
