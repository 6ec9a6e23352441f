/*
 * Code-behind for a standalone window that offers the same slot editing as the embedded
 * configuration control: drag ModuleInfo items onto slot Borders, and remove them by middle click
 * or context menu, with the slot index parsed from the parent ContentPresenter's Tag. It differs
 * in two ways. It demands a configurator view model as DataContext, and it sets the case grids'
 * visibility only when that context changes, with no visibility listener. The close button and the
 * Escape key both close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Hardware;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTHardwareConfigurationWindow.xaml
    /// </summary>
    public partial class CZAZNTHardwareConfigurationWindow : Window
    {
        /// <summary>
        /// Set only through the DataContext handler, which all slot operations rely on.
        /// </summary>
        private CZAZNTHardwareConfiguratorViewModel _viewModel;

        public CZAZNTHardwareConfigurationWindow()
        {
            this.InitializeComponent();
            DataContextChanged += CZAZNTHardwareConfigurationWindow_DataContextChanged;
        }
        private void CZAZNTHardwareConfigurationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any value other than a configurator view model, null included, makes the handler
            // throw ArgumentException instead of keeping the previous model.
            _viewModel = (e.NewValue as CZAZNTHardwareConfiguratorViewModel) ?? throw new ArgumentException("Invalid view model type");
            Grid48TE.Visibility = _viewModel.Execution >= CZAZ_EXECUTION.CASE_48TE ? Visibility.Visible : Visibility.Collapsed;
            // Visibility is set only here, so later changes to Execution show up only after a new
            // DataContext is assigned.
            Grid58TE.Visibility= _viewModel.Execution >= CZAZ_EXECUTION.CASE_58TE ? Visibility.Visible : Visibility.Collapsed;
        }
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // This handles Escape from any key press that reaches the window; other keys are
            // ignored.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).BorderThickness = new Thickness(2);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Border).BorderThickness = new Thickness(1);
        }

        private void AvailableElementsList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Border border)
            {
                // Only Borders whose DataContext is a ModuleInfo start a drag; other Borders in
                // the list return without effect.
                ModuleInfo? dataContext = border.DataContext as ModuleInfo;
                if (dataContext == null)
                {
                    return;
                }
                DragDrop.DoDragDrop(AvailableElementsList, dataContext, DragDropEffects.Copy);
            }
        }

        private void Border_PreviewDrop(object sender, DragEventArgs e)
        {
            if (sender is Border border)
            {
                if(e.Data.GetData(typeof(ModuleInfo)) is not ModuleInfo moduleInfo)
                {
                    return;
                }

                // The drop target's position must parse from a string Tag; otherwise nothing is
                // inserted.
                if(VisualTreeHelper.GetParent(border) is ContentPresenter contentPresenter &&
                    int.TryParse(contentPresenter.Tag as string, out var position))
                {
                    _viewModel.InsertModule(position, moduleInfo);
                }
            }
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a middle-button press removes; the event is not marked handled either way.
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
            if(sender is MenuItem menuItem)
            {
                if(menuItem.Parent is ContextMenu contextMenu)
                {
                    // The slot is found through the menu's PlacementTarget, because the menu is
                    // not in the Border's visual tree.
                    if(contextMenu.PlacementTarget is Border border)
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
