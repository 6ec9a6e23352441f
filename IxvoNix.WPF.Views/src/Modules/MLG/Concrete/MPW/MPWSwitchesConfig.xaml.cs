/*
 * Keeps the view model's RefreshAllStates flag equal to this control's IsVisible value, setting it
 * each time the control is loaded or unloaded. The view model is read from DataContext on the
 * first load where it is an MPW_MLGViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using IxvoNix.ViewModels.Concrete.Modules.MLG.MPW;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.MPW
{
    /// <summary>
    /// Interaction logic for MPWSwitchesConfig.xaml
    /// </summary>
    public partial class MPWSwitchesConfig : UserControl
    {
        MPW_MLGViewModel _viewModel;

        public MPWSwitchesConfig()
        {
            InitializeComponent();
            Loaded += MPWSwitchesConfig_Loaded;
            Unloaded += MPWSwitchesConfig_Unloaded;
        }

        private void MPWSwitchesConfig_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
                _viewModel.RefreshAllStates = IsVisible;
        }

        private void MPWSwitchesConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is kept once found, so a later DataContext change is not picked up
            // here.
            if (_viewModel == null)
                _viewModel = DataContext as MPW_MLGViewModel;

            if (_viewModel != null)
                _viewModel.RefreshAllStates = IsVisible;
        }
    }
}
