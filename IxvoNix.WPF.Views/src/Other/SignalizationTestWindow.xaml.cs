/*
 * Window for a general test that follows the ConsoleLines of a GeneralTestViewModel set as
 * DataContext and scrolls to the bottom whenever that collection changes. It also provides its own
 * minimize, maximize/restore and close buttons, and keeps the maximize and restore buttons matched
 * to the window state.
 */
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Other
{
    /// <summary>
    /// Interaction logic for SignalizationTestWindow.xaml
    /// </summary>
    public partial class SignalizationTestWindow : Window
    {
        GeneralTestViewModel _viewModel;
        public SignalizationTestWindow()
        {
            InitializeComponent();
            this.DataContextChanged += SignalizationTestWindow_DataContextChanged;
        }

        private void SignalizationTestWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a GeneralTestViewModel is taken up; any other new value, including null, leaves
            // the current view model and subscription in place.
            GeneralTestViewModel viewModel = e.NewValue as GeneralTestViewModel;
            if(viewModel != null)
            {
                _viewModel = viewModel;
                _viewModel.ConsoleLines.CollectionChanged += ConsoleLines_CollectionChanged;
            }
        }

        private void ConsoleLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs for every kind of change, including removals and resets, so the newest line
            // stays in view.
            Scroller.ScrollToBottom();
        }

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            // One handler toggles between the two states; StateChanged then swaps which of the two
            // buttons is shown.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Updating on StateChanged rather than on the button click keeps the buttons right
            // whatever changed the state.
            RefreshMaximizeRestoreButton();
        }

        private void RefreshMaximizeRestoreButton()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                maximizeButton.Visibility = Visibility.Collapsed;
                restoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                maximizeButton.Visibility = Visibility.Visible;
                restoreButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
