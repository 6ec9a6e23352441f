/*
 * Keeps the port one and port three check boxes mutually exclusive for an SC16ViewModel. When
 * unchecking one box leaves neither box checked, it runs the view model's ToggleDeviceModeCommand.
 * Whenever the DataContext becomes an SC16ViewModel, the view model is stored and the first
 * IsCloneEnabled entry of its configuration object is set to true.
 */
using System.Windows;
using System.Windows.Controls;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.SC16
{
    /// <summary>
    /// Interaction logic for SlaveView.xaml
    /// </summary>
    public partial class SlaveView : UserControl
    {
        private SC16ViewModel context;

        public SlaveView()
        {
            InitializeComponent();

            DataContextChanged += this.SlaveView_DataContextChanged;
        }

        private void SlaveView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is SC16ViewModel context)
            {
                this.context = context;
                ((((IxvoNix.ViewModels.Base.ModuleBaseViewModel)context).ConfObj as IxvoNix.Core.ConcreteModels.MLG.SC16.SC16_MLG).IsCloneEnabled[0].Prop) = true;
            }
        }

        /// <summary>
        /// Clearing port three raises its Unchecked handler, but port one is checked by then, so no
        /// mode toggle follows.
        /// </summary>
        private void PortOneEnabledCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PortThreeEnabledCheckBox.IsChecked = false;
        }

        private void PortThreeEnabledCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PortOneEnabledCheckBox.IsChecked = false;
        }

        /// <summary>
        /// Toggles only when port one is also unchecked, so the command runs when the last enabled
        /// port is turned off and not when checking the other box cleared this one.
        /// </summary>
        private void PortThreeEnabledCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (PortOneEnabledCheckBox.IsChecked != true)
            {
                context.ToggleDeviceModeCommand.Execute(null);
            }
        }

        private void PortOneEnabledCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (PortThreeEnabledCheckBox.IsChecked != true)
            {
                context.ToggleDeviceModeCommand.Execute(null);
            }
        }
    }
}
