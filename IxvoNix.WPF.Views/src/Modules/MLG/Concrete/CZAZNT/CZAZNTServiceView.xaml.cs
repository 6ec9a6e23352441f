/*
 * Code-behind for the CZAZNT service panel, whose buttons either open a non-modal window of
 * structure statuses or, after a Yes/No confirmation, start initialization of analog module 1 or 2
 * through the view model's asynchronous command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Service;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTServiceView.xaml
    /// </summary>
    public partial class CZAZNTServiceView : UserControl
    {
        #region
        private CZAZNTViewModel _viewModel;
        #endregion

        #region CTORs

        public CZAZNTServiceView()
        {
            InitializeComponent();

            DataContextChanged += CZAZNTServiceView_DataContextChanged;
        }
        #endregion

        #region Methods
        private void CZAZNTServiceView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is ignored; any other that is not a CZAZNTViewModel throws.
            if (e.NewValue == null)
                return;
            // A null DataContext leaves the previous view model in place; any other type that is
            // not a CZAZNTViewModel throws.
            _viewModel = e.NewValue as CZAZNTViewModel ?? throw new ArgumentException("Invalid view model type.");
        }

        private void ShowStructuresStatusesButton_Click(object sender, RoutedEventArgs e)
        {
            // The window's view model is built from DataContext directly, and Show is non-modal,
            // so each click opens another independent window.
            CZAZNTStructuresWindow window = new CZAZNTStructuresWindow()
            {
                DataContext = new StructuresStatusesViewModel(DataContext as CZAZNTViewModel)
            };
            window.Show();
        }

        private void InitializeFirstModuleButton_Click(object sender, RoutedEventArgs e)
        {
            if(ShowResetDialogAndGetConfirmation())
            {
                // The returned task is not awaited, so the click handler returns while module 1's
                // initialization is still running.
                _viewModel.InitializeAnalogModuleCommand.ExecuteAsync(1);
            }
        }

        private void InitializeSecondModuleButton_Click(object sender, RoutedEventArgs e)
        {
            if(ShowResetDialogAndGetConfirmation())
            {
                // The same command as for the first module, with argument 2 selecting the second
                // module.
                _viewModel.InitializeAnalogModuleCommand.ExecuteAsync(2);
            }
        }

        private bool ShowResetDialogAndGetConfirmation()
        {
            // No is the default button, so pressing Enter declines; only an explicit Yes returns
            // true.
            return MessageBox.Show("Ta operacja spowoduje inicjalizację modułu. Kontynuować?", "Inicjalizacja modułu",
                       MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
        }
        #endregion
    }
}
