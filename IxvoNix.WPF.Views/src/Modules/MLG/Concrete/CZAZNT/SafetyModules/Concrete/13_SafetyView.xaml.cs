/*
 * Gives each input/output binding child of this safety view the ConfigurationObject of the view
 * model found on the nearest ScrollViewer ancestor. The owner is looked up whenever this view gets
 * a non-null DataContext. It is handed to each child as that child's DataContext changes, so a
 * child updated before the lookup receives null.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other;

using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules.Concrete
{
    /// <summary>
    /// Interaction logic for 13_SafetyView.xaml
    /// </summary>
    public partial class _13_SafetyView : UserControl
    {
        ConfigurationObject _owner;

        public _13_SafetyView()
        {
            InitializeComponent();
            DataContextChanged += SafetyView_DataContextChanged;
        }

        private void SafetyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            // Uses the ScrollViewer's DataContext, not e.NewValue, to reach the owning view model.
            if (VisualHelper.FindParent<ScrollViewer>(sender as UserControl).DataContext is IReferencesParent viewModel)
            {
                _owner = viewModel.Parent.ConfObj;
            }
            else
            {
                throw new ArgumentException("Invalid view model type.");
            }
        }
        private void InputOutputBindingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CZAZNTInputOutputBindingBase element && element.DataContext != null)
            {
                element.Owner = _owner;
            }
        }
    }
}
