/*
 * Code-behind for a WPF control that opens a clicked Border's context menu at the Border's
 * bottom-right corner on a left-button press.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Logic
{
    /// <summary>
    /// Interaction logic for LogicConfiguratorMainView.xaml
    /// </summary>
    public partial class LogicConfiguratorMainView : UserControl
    {
        public LogicConfiguratorMainView()
        {
            InitializeComponent();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The handler must be attached to a Border that has a ContextMenu, because the
            // left-press branch uses both.
            Border border = sender as Border;
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                border.ContextMenu.Placement = PlacementMode.RelativePoint;
                border.ContextMenu.PlacementTarget = border;
                // For example, a 120×30 border places the menu 120 right and 30 down.
                border.ContextMenu.HorizontalOffset = border.ActualWidth;
                border.ContextMenu.VerticalOffset = border.ActualHeight;
                border.ContextMenu.IsOpen = true;
            }
            else
            {
                // Any other button is marked handled.
                e.Handled = true;
            }
        }
    }
}
