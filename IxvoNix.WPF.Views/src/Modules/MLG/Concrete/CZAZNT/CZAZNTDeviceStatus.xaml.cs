/*
 * Code-behind for a device status view that asks for confirmation before a settings-set change or
 * an operating-mode change goes ahead. Each button's mouse-down handler shows a Yes/No prompt, and
 * a refusal marks the routed event handled so it goes no further. The control also listens for its
 * own visibility changes and reacts only when it is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTDeviceStatus.xaml
    /// </summary>
    public partial class CZAZNTDeviceStatus : UserControl
    {
        public CZAZNTDeviceStatus()
        {
            InitializeComponent();
            IsVisibleChanged += CZAZNTDeviceStatus_IsVisibleChanged;
        }
        private void CZAZNTDeviceStatus_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue;

            // IsVisibleChanged reports NewValue as an object, so the pattern match unboxes it
            // before testing.
            if (newValue is bool isVisible)
            {
                if (!isVisible)
                {
                    var dataContext = Schematic.DataContext;
                }
            }
        }

        private void ChangeSetButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MessageBox.Show($"Nastąpi zmiana zestawu nastaw. Kontynuować?", "Potwierdzenie zmiany zestawu nastaw", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) ==
                MessageBoxResult.Yes)
            {
                // Yes leaves the event unhandled so it keeps routing to the button's own handling;
                // No, the preselected answer, falls through.
                return;
            }
            // Marking the event handled stops routing, so handlers further along never see this
            // press.
            e.Handled = true;
        }
        private void ChangeModeButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MessageBox.Show($"Nastąpi zmiana trybu pracy. Kontynuować?", "Potwierdzenie zmiany trybu pracy", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) ==
                MessageBoxResult.Yes)
            {
                return;
            }
            e.Handled = true;
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void MeasurementTypeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
 
        }
    }
}
