using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTConfirmations.xaml
    /// </summary>
    public partial class CZAZNTConfirmations : UserControl
    {
        /// <summary>
        /// View model attached to control.
        /// </summary>
        private CZAZNTViewModel _viewModel;

        /// <summary>
        /// Main constructor.
        /// </summary>
        public CZAZNTConfirmations()
        {
            InitializeComponent();
            // The view model must be set before any binding control raises Loaded, because that
            // handler reads it.
            DataContextChanged += CZAZNTConfirmations_DataContextChanged;
        }

        /// <summary>
        /// Delegated method to get view model of view.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Information about dependency property changed arguments.</param>
        private void CZAZNTConfirmations_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is ignored; a foreign one throws, so only a CZAZNTViewModel may
            // be assigned.
            if (e.NewValue == null)
                return;
            _viewModel = e.NewValue as CZAZNTViewModel ?? throw new ArgumentException("Invalid view model type.");
        }

        /// <summary>
        /// Delegated method for on view loaded events.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments containing information about default routed event.</param>
        private void BindingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Shared Loaded handler. Senders of other types are ignored, and Owner is set again
            // each time the control loads.
            if (sender is CZAZNTInputOutputBinding ioInst)
            {
                ioInst.Owner = ((ModuleBaseViewModel)_viewModel).ConfObj;
            }
        }
    }
}
