using System.Windows;
using System.Windows.Controls;
using IxvoNix.ViewModels.AccessControls;

namespace IxvoNix.WPF.Views.Access
{
    /// <summary>
    /// The drop-down log-in panel under the main window's access button. The main window gives it
    /// focus and a panel view model (standard or CZAZ-NT) when the button is pressed; the panel
    /// shows while the focus is inside it and hides when the focus leaves or the view model asks
    /// (HidePanel, after a log-in, log-out or password change).
    /// </summary>
    public partial class AccessControlPanelContainer : UserControl
    {
        public AccessControlPanelContainer()
        {
            InitializeComponent();
            DataContextChanged += AccessControlPanelContainer_DataContextChanged;
            IsKeyboardFocusWithinChanged += AccessControlPanelContainer_IsKeyboardFocusWithinChanged;
            // Presses inside the panel go no further, so the main window does not take the focus
            // away (and hide the panel) on a click in it.
            MouseDown += (sender, e) => e.Handled = true;
        }

        private void AccessControlPanelContainer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is AccessControlPanelViewModelBase viewModel)
            {
                viewModel.HidePanel = HidePanel;
            }
        }

        private void AccessControlPanelContainer_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PanelBorder.Visibility = IsKeyboardFocusWithin ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Hiding the panel also takes the focus from the control inside it.
        /// </summary>
        private void HidePanel()
        {
            Dispatcher.Invoke(() => PanelBorder.Visibility = Visibility.Collapsed);
        }
    }
}
