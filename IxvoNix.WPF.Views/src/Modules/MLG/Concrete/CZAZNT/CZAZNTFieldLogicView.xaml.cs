/*
 * Keeps the current CZAZNTViewModel taken from the DataContext and, when a
 * CZAZNTInputOutputBindingBase control in the view loads, sets that control's Owner to the view
 * model's ConfObj.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTFieldLogicView.xaml
    /// </summary>
    public partial class CZAZNTFieldLogicView : UserControl
    {
        private CZAZNTViewModel _viewModel;
        public CZAZNTFieldLogicView()
        {
            InitializeComponent();
            DataContextChanged += CZAZNTFieldLogicView_DataContextChanged;
        }

        private void CZAZNTFieldLogicView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of any other type, or null, leaves _viewModel null here, because the
            // as-cast does not throw.
            _viewModel = e.NewValue as CZAZNTViewModel;
        }

        private void BindingControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is CZAZNTInputOutputBindingBase binding)
            {
                // The cast to ModuleBaseViewModel is what exposes ConfObj. Owner is set each time
                // a binding control raises Loaded, so it follows whichever view model is current
                // at that moment.
                binding.Owner = ((ModuleBaseViewModel)_viewModel).ConfObj;
            }
        }
    }
}
