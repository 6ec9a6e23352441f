using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules
{
    /// <summary>
    /// Interaction logic for BasicSafetyModuleView.xaml
    /// </summary>
    public partial class BasicSafetyModuleView : UserControl
    {
        SafetyModuleBase _viewModel;

        public BasicSafetyModuleView()
        {
            InitializeComponent();
            DataContextChanged += BasicSafetyModuleView_DataContextChanged;
            IsVisibleChanged += BasicSafetyModuleView_IsVisibleChanged;
        }

        private void BasicSafetyModuleView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null also throws here, so clearing the DataContext is not allowed.
            _viewModel = e.NewValue as SafetyModuleBase ?? throw new ArgumentException("Invalid view model type.");
        }

        /// <summary>
        /// The levels are bound only when the view becomes visible and the shown item count differs
        /// from the module's level count, so hidden views skip the binding work.
        /// </summary>
        private void BasicSafetyModuleView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;

            // A module with the same number of levels as the current list is not rebound even if
            // its levels differ.
            if (isVisible && _viewModel != null
                && LevelsStatesItemsControl.Items.Count != _viewModel.Levels.Count())
            {
                LevelsStatesItemsControl.ItemsSource = _viewModel.Levels;
            }
        }

        private static readonly Action EmptyDelegate = delegate () { };
    }
}
