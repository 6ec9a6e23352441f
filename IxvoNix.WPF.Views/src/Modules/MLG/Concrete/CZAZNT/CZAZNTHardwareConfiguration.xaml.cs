/*
 * Code-behind for an embedded control that builds a hardware configuration by drag and drop. A
 * drag starts when a Border carrying a ModuleInfo is pressed in the available-elements list.
 * Dropping it on a slot Border inserts the module, and a middle click or the context menu removes
 * one. In each case the slot index comes from the string Tag of the ContentPresenter that is the
 * slot Border's visual parent, and it is passed to the view model. The view model is cached from
 * DataContext, and the two case grids are shown or collapsed from its Execution value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Hardware;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTHardwareConfiguration.xaml
    /// </summary>
    public partial class CZAZNTHardwareConfiguration : UserControl
    {
        /// <summary>
        /// Holds the last configurator view model received through DataContext and stays null until
        /// one arrives; every slot handler calls into it.
        /// </summary>
        private CZAZNTHardwareConfiguratorViewModel _viewModel;

        public CZAZNTHardwareConfiguration()
        {

            this.InitializeComponent();
            this.DataContextChanged += CZAZNTHardwareConfigurationWindow_DataContextChanged;
            // Re-applies the grid visibility each time the control is shown, so a change to
            // Execution takes effect on the next showing; it reads _viewModel, which the
            // DataContext handler sets.
            IsVisibleChanged += CZAZNTHardwareConfiguration_IsVisibleChanged;
        }
        private void CZAZNTHardwareConfiguration_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue;

            if (newValue is bool isVisible)
            {
                if (isVisible)
                {
                    // The comparison follows the enum's ordering: if CASE_58TE ranks above
                    // CASE_48TE, an execution of CASE_58TE shows both grids and CASE_48TE shows
                    // only Grid48TE.
                    Grid48TE.Visibility = _viewModel.Execution >= CZAZ_EXECUTION.CASE_48TE ? Visibility.Visible : Visibility.Collapsed;
                    Grid58TE.Visibility = _viewModel.Execution >= CZAZ_EXECUTION.CASE_58TE ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        private void CZAZNTHardwareConfigurationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a configurator view model is accepted; any other value, including null when the
            // context is cleared, is ignored so the handlers keep the last model.
            if (e.NewValue is not CZAZNTHardwareConfiguratorViewModel viewModel)
            {
                return;
            }

            _viewModel = viewModel;
            // The grids are set here as well, so they match a newly assigned model even when
            // visibility does not change.
            Grid48TE.Visibility = _viewModel.Execution >= CZAZ_EXECUTION.CASE_48TE ? Visibility.Visible : Visibility.Collapsed;
            Grid58TE.Visibility = _viewModel.Execution >= CZAZ_EXECUTION.CASE_58TE ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A hover highlight that raises the thickness to 2, which MouseLeave sets back to 1.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).BorderThickness = new Thickness(2);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// A preview handler runs before the list's own mouse handling. OriginalSource is the
        /// innermost element hit, so a press on a child element inside the Border does not start a
        /// drag.
        /// </summary>
        private void AvailableElementsList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Border border)
            {
                if (border.DataContext is not ModuleInfo dataContext)
                {
                    return;
                }

                // DoDragDrop carries the ModuleInfo object itself as the payload and offers only
                // the Copy effect.
                DragDrop.DoDragDrop(AvailableElementsList, dataContext, DragDropEffects.Copy);
            }
        }

        private void Border_PreviewDrop(object sender, DragEventArgs e)
        {
            if (sender is Border border)
            {
                // GetData returns nothing usable when the payload is not a ModuleInfo, for example
                // a drag from outside the app, and the drop is then ignored.
                if (e.Data.GetData(typeof(ModuleInfo)) is not ModuleInfo moduleInfo)
                {
                    return;
                }

                // A Tag that is not a string, or that does not parse as an int, silently skips the
                // insert; for example, a Tag of "3" gives InsertModule(3, module).
                if (VisualTreeHelper.GetParent(border) is ContentPresenter contentPresenter &&
                    int.TryParse(contentPresenter.Tag as string, out var position))
                {
                    _viewModel.InsertModule(position, moduleInfo);
                }
            }
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the middle button removes a module; other buttons are left unhandled and route
            // on as usual.
            if (e.ChangedButton == MouseButton.Middle)
            {
                if (sender is Border border)
                {
                    if (VisualTreeHelper.GetParent(border) is ContentPresenter contentPresenter &&
                        int.TryParse(contentPresenter.Tag as string, out var position))
                    {
                        _viewModel.RemoveModule(position);
                    }
                }
            }
        }

        private void RemoveModuleContextMenu_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.Parent is ContextMenu contextMenu)
                {
                    // A context menu is not part of the Border's visual tree, so the clicked slot
                    // is found through PlacementTarget before the same Tag lookup.
                    if (contextMenu.PlacementTarget is Border border)
                    {
                        if (VisualTreeHelper.GetParent(border) is ContentPresenter contentPresenter &&
                            int.TryParse(contentPresenter.Tag as string, out var position))
                        {
                            _viewModel.RemoveModule(position);
                        }
                    }
                }
            }
        }
    }
}
