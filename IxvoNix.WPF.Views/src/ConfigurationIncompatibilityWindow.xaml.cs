using System.Windows;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// Lists the modules whose configuration does not match the device (DataContext: the
    /// ResolverModuleInfo[] of the incompatibility event).
    /// </summary>
    public partial class ConfigurationIncompatibilityWindow : Window
    {
        public ConfigurationIncompatibilityWindow()
        {
            InitializeComponent();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
