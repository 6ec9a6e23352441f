/*
 * Dialog window for adding a module. It closes on Cancel, on the close button or on Escape, and it
 * also hands a view model that implements IHandlesOnClose a callback so the view model can close
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.ViewModels;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// Interaction logic for AddModuleView.xaml
    /// </summary>
    public partial class AddModuleView : Window
    {
        public AddModuleView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextLoad;
        }

        /// <summary>
        /// On each data context change, a view model implementing IHandlesOnClose gets a callback
        /// that closes this window, so it can end the dialog itself; any other context gets no
        /// callback.
        /// </summary>
        private void OnDataContextLoad(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is IHandlesOnClose viewModel)
                viewModel.OnClose = () => Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void AddModuleWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e) => Close();
    }
}
