/*
 * Header control that remembers the latest SafetyModuleConfigurationViewModel set as its
 * DataContext and, when its button is clicked, asks that view model to add a new level based on
 * the current chain.
 */
using System.Windows;
using System.Windows.Controls;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules.Concrete
{
    /// <summary>
    /// Interaction logic for SafetyHeader.xaml
    /// </summary>
    public partial class SafetyHeader : UserControl
    {
        SafetyModuleConfigurationViewModel _viewModel;

        public SafetyHeader()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ViewDataContextChanged);
        }

        private void ViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Other DataContext types, including null, are ignored, so _viewModel keeps its
            // previous value.
            if (e.NewValue is SafetyModuleConfigurationViewModel moduleVM)
                _viewModel = moduleVM;
        }

        private void AddNewLevelButtonClick(object sender, RoutedEventArgs e)
        {
            // Relies on ViewDataContextChanged having stored a view model first.
            _viewModel.AddNewLevel(_viewModel.Current.GetLastInChain());
        }
    }
}
