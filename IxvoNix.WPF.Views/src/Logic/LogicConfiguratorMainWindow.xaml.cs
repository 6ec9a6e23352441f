/*
 * Handles the window's own minimize, maximize/restore and close buttons, and after each state
 * change shows whichever of the maximize or restore buttons fits the new state.
 */
using System;using System.Windows;

namespace IxvoNix.WPF.Views.Logic {
    public partial class LogicConfiguratorMainWindow {
        #region Constructor(s)
        public LogicConfiguratorMainWindow() {
            InitializeComponent();
        }
        #endregion

        #region Private Event Handlers
        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// A Minimized window counts as not maximized, so a click here takes it straight to
        /// Maximized.
        /// </summary>
        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e) {
            if (WindowState == WindowState.Maximized) {
                WindowState = WindowState.Normal;
                return;
            }
            WindowState = WindowState.Maximized;
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Fires for any state change, not just button clicks, which keeps the maximize and restore
        /// buttons in step.
        /// </summary>
        private void Window_StateChanged(Object sender, EventArgs e) {
            RefreshMaximizeRestoreButton();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Restore is shown only while maximized; Normal and Minimized both show maximize.
        /// </summary>
        private void RefreshMaximizeRestoreButton() {
            if (WindowState == WindowState.Maximized) {
                maximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                restoreButton.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            maximizeButton.Visibility = System.Windows.Visibility.Visible;
            restoreButton.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
    }
}
