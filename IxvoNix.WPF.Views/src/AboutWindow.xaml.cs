using System.Windows;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// The Help - About window of the main window, showing an AboutAppViewModel.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
