/*
 * Caches the configuration object reached from the nearest enclosing ScrollViewer's view model and
 * passes it to input/output binding children. The view's own data-context change fills _owner, and
 * each later data-context change of a child copies it into that child's Owner.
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
    /// Interaction logic for SafetyView.xaml
    /// </summary>
    public partial class _15_SafetyView : UserControl
    {
        /// <summary>
        /// Stays null until a non-null data context arrives, so a child handled before that gets a
        /// null Owner.
        /// </summary>
        private ConfigurationObject _owner;

        public _15_SafetyView()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SafetyView_DataContextChanged);
        }

        private void SafetyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the data context keeps the owner cached earlier.
            if (e.NewValue == null)
            {
                return;
            }

            // If the ScrollViewer's context is not an IReferencesParent, the cast yields null and
            // an ArgumentException is thrown.
            var dataContext = (VisualHelper.FindParent<ScrollViewer>(sender as UserControl).DataContext as IReferencesParent)
                ?? throw new ArgumentException("Invalid view model type.");

            this._owner = dataContext.Parent.ConfObj;
        }

        private void InputOutputBindingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CZAZNTInputOutputBindingBase inputOutputBindingBase && inputOutputBindingBase.DataContext != null)
            {
                inputOutputBindingBase.Owner = this._owner;
            }
        }
    }
}
