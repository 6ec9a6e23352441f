/*
 * Settings window code-behind. OnCloseRequestCommand takes plain EventArgs and closes the window
 * whenever the event it is wired to fires.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using IxvoNix.Core;

namespace IxvoNix.WPF.Views
{
	/// <summary>
	/// Interaction logic for SettingsView.xaml
	/// </summary>
	public partial class SettingsView : Window
	{
		public SettingsView()
		{
			InitializeComponent();
			DataContextChanged += SettingsView_DataContextChanged;
		}

		private void SettingsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{

		}

		private void OnCloseRequestCommand(object sender, EventArgs e)
		{
			this.Close();
		}

		private void SettingCategoryTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{

		}
	}
}
