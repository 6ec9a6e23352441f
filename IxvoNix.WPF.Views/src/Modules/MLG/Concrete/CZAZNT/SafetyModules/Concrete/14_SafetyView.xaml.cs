/*
 * Caches the ConfigurationObject reached through the IReferencesParent view model on the nearest
 * ScrollViewer ancestor. It assigns this as Owner to each CZAZNTInputOutputBindingBase child when
 * that child's DataContext becomes non-null. The lookup happens on this view's own DataContext
 * change, so children must change after it to receive a non-null owner.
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
    /// Interaction logic for 14_SafetyView.xaml
    /// </summary>
    public partial class _14_SafetyView : UserControl
    {
        ConfigurationObject _owner;

        public _14_SafetyView()
        {
            InitializeComponent();

            DataContextChanged += SafetyView_DataContextChanged;
        }

        private void SafetyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared DataContext is ignored; otherwise the lookup
            // throws if the ScrollViewer's DataContext is not an IReferencesParent.
            if (e.NewValue == null)
            {
                return;
            }
            if (VisualHelper.FindParent<ScrollViewer>(sender as UserControl).DataContext is IReferencesParent viewModel)
            {
                // The owner comes from the parent of the ScrollViewer's view model rather than
                // from this view's new DataContext.
                _owner = viewModel.Parent.ConfObj;
            }
            else
            {
                throw new ArgumentException("Invalid view model type.");
            }
        }
        private void InputOutputBindingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Children whose DataContext is cleared keep their current Owner.
            if (sender is CZAZNTInputOutputBindingBase element && element.DataContext != null)
            {
                element.Owner = _owner;
            }
        }
    }
}
