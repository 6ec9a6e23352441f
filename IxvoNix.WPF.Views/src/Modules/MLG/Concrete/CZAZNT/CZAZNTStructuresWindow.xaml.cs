/*
 * Window that lists structure statuses; its filter buttons call the show-all, written-only or
 * not-written-only command on StructuresStatusesViewModel, and Escape or the close button closes
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Service;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTStructuresWindow.xaml
    /// </summary>
    public partial class CZAZNTStructuresWindow : Window
    {
        #region Fields
        private StructuresStatusesViewModel _viewModel;
        #endregion

        #region CTORs

        public CZAZNTStructuresWindow()
        {
            InitializeComponent();
            DataContextChanged += CZAZNTStructuresWindow_DataContextChanged;
        }
        #endregion

        #region Methods
        private void CZAZNTStructuresWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unlike the other views, a null DataContext also throws here, so clearing DataContext
            // on this window raises an exception.
            _viewModel = e.NewValue as StructuresStatusesViewModel ??
                         throw new ArgumentException("Invalid view model type");
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
            => Close();

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Runs only when the button becomes checked, not when it is unchecked, so each filter
        /// command fires once per switch to it.
        /// </summary>
        private void ShowAllButton_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.ShowAllCommand.Execute(null);
        }

        private void ShowWrittenButton_Checked(object sender, RoutedEventArgs e)
        {
            // Filters the list to structures marked as written.
            _viewModel.ShowWrittenOnlyCommand.Execute(null);
        }

        private void ShowNotWrittenButton_Checked(object sender, RoutedEventArgs e)
        {
            // Filters the list to structures not marked as written.
            _viewModel.ShowNotWrittenOnlyCommand.Execute(null);
        }
        #endregion
    }
}
