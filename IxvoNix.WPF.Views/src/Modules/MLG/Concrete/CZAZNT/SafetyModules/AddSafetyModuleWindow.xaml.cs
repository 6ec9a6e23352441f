/*
 * Dialog that lets the user pick an addable safety module or one of its default configurations,
 * and passes the pick to the matching Confirm overload of the view model. The window closes only
 * when Confirm returns true. A single click stores the row's item in _selectedConfigurationSource
 * for the Accept button, while a left double-click confirms it at once. The view model arrives
 * through DataContextChanged and must be set before any click handler runs, since each one calls
 * it without a null check.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules
{
    /// <summary>
    /// Interaction logic for AddSafetyModuleWindow.xaml
    /// </summary>
    public partial class AddSafetyModuleWindow : Window
    {
        AddSafetyModuleViewModel _viewModel;
        /// <summary>
        /// Holds either a SafetyModuleIdentificator or an IDefaultConfigurationInfo, whichever
        /// row was clicked last; null until a row is clicked.
        /// </summary>
        object _selectedConfigurationSource;

        public AddSafetyModuleWindow()
        {
            InitializeComponent();
            DataContextChanged += WindoDataContextChanged;
        }

        private void WindoDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other value, null included, throws, so clearing this window's DataContext is not
            // tolerated.
            if (e.NewValue is AddSafetyModuleViewModel viewModel)
            {
                _viewModel = viewModel;
            }
            else
            {
                throw new ArgumentException("Invalid view model type");
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            // Each stored type is tried in turn; a Confirm that returns false leaves the window
            // open with the selection kept, so the user can choose again.
            if (_selectedConfigurationSource is IDefaultConfigurationInfo sourceConfiguration)
            {
                if (_viewModel.Confirm(sourceConfiguration))
                {
                    Close();
                }
            }

            if (_selectedConfigurationSource is SafetyModuleIdentificator safetyModuleIdentificator)
            {
                if (_viewModel.Confirm(safetyModuleIdentificator))
                {
                    Close();
                }
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SafetyModuleFromList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is AddableSafetyModuleBinding addableModules)
            {
                // Short-circuiting means Confirm runs only on a left double-click; a single click,
                // or a double-click that Confirm refuses, falls to the else branch and just
                // selects the row.
                if (e.ClickCount > 1 && e.ChangedButton == MouseButton.Left && _viewModel.Confirm(addableModules.Represented))
                {
                    Close();
                }
                else
                {
                    _selectedConfigurationSource = addableModules.Represented;
                }
            }
        }

        /// <summary>
        /// Version rows sit inside module rows, so this fires before the outer module handler;
        /// e.Handled stops the outer handler from overwriting the chosen version.
        /// </summary>
        private void SafetyModuleVersion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is IDefaultConfigurationInfo sourceConfiguration)
            {
                // The same rule as for module rows applies: only a left double-click confirms, and
                // a refused Confirm still records this version as the selection.
                if (e.ClickCount > 1 && e.ChangedButton == MouseButton.Left && _viewModel.Confirm(sourceConfiguration))
                {
                    Close();
                }
                else
                {
                    _selectedConfigurationSource = sourceConfiguration;
                }

                e.Handled = true;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked border to the nearest ItemsControl, then down to the first
            // ItemsControl inside it, which holds the rows to show or hide.
            ItemsControl parent = global::Common.Library.VisualHelper.FindChild<ItemsControl>(global::Common.Library.VisualHelper.FindParent<ItemsControl>(sender as DependencyObject));

            parent.Visibility = parent.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            // Marks the click handled so that routed handlers further up, which ignore handled
            // events, do not also react to the toggle click.
            e.Handled = true;
        }
    }
}
