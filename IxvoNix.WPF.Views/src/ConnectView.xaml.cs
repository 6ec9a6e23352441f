/*
 * Keeps the timeout up-down control consistent with the protocol selected in a
 * ConnectionProviderViewModel. The adjustment runs once when the view loads and again after each
 * SelectedProtocol change.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// Interaction logic for ConnectView.xaml
    /// </summary>
    public partial class ConnectView : UserControl
    {
        public ConnectionProviderViewModel _vm;
        public ConnectView()
        {
            InitializeComponent();
            Loaded += ConnectView_Loaded;
        }

        /// <summary>
        /// The view model is captured only on Loaded, so a data context set or replaced after
        /// loading is not tracked.
        /// </summary>
        private void ConnectView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is ConnectionProviderViewModel viewModel)
            {
                _vm = viewModel;
                _vm.PropertyChanged += _vm_PropertyChanged;
                ChangeTimeoutValueAccordingly();
            }
        }

        private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_vm.SelectedProtocol))
                ChangeTimeoutValueAccordingly();
        }

        /// <summary>
        /// For example, switching to MODBUS_RTU lifts a timeout of 30 to 40 but leaves 60 alone.
        /// MODBUS_TCP raises anything below 100 to 100. Any other protocol always sets 50, even
        /// over a larger value the user entered.
        /// </summary>
        private void ChangeTimeoutValueAccordingly()
        {
            if(_vm.SelectedProtocol == PROTOCOL_TYPE.MODBUS_RTU)
            {
                if (TimeoutValueUpDown.Value < 40)
                    TimeoutValueUpDown.Value = 40;
            }
            else if (_vm.SelectedProtocol == PROTOCOL_TYPE.MODBUS_TCP)
            {
                if (TimeoutValueUpDown.Value < 100)
                    TimeoutValueUpDown.Value = 100;
            }
            else 
                TimeoutValueUpDown.Value = 50;
        }
    }
}
