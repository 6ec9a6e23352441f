using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
            // A cleared or disconnected DataContext is ignored; any other type throws.
            if (e.NewValue == null || e.NewValue == BindingOperations.DisconnectedSource)
                return;
            _viewModel = e.NewValue as SafetyModuleBase ?? throw new ArgumentException("Invalid view model type.");

            if (IsVisible)
            {
                LevelsStatesItemsControl.ItemsSource = _viewModel.Levels;
            }
        }

        /// <summary>
        /// The levels are bound only when the view becomes visible and the shown items are not
        /// the module's levels, so hidden views skip the binding work.
        /// </summary>
        private void BasicSafetyModuleView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;

            // The list is rebound whenever it does not show the current module's levels.
            if (isVisible && _viewModel != null
                && !ReferenceEquals(LevelsStatesItemsControl.ItemsSource, _viewModel.Levels))
            {
                LevelsStatesItemsControl.ItemsSource = _viewModel.Levels;
            }
        }

        private static readonly Action EmptyDelegate = delegate () { };
    }
}
