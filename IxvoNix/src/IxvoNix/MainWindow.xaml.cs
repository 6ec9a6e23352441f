/*
 * Hosts the main editor window. On construction it binds an editor view model as the data context,
 * loads the view-model database, gives the access control panel a view model with no device, and
 * starts an update check on a worker thread. The click and mouse handlers open secondary windows
 * fed from the configuration explorer's current configurations. They also toggle overlays such as
 * the configuration chooser, which dims and disables the content and side bar while shown. Custom
 * title-bar buttons set WindowState, and the state-change handler keeps the maximize and restore
 * buttons in step.
 */
namespace IxvoNix
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Input;
    using Core.DataIO.Connection;
    using Core.Resolver;
    using Core.Updater;
    using Logic;
    using Belroto;
    using IxvoNix.Core;
    using IxvoNix.Core.Interfaces;
    using IxvoNix.ViewModels.AccessControls;
    using IxvoNix.ViewModels.Base;
    using IxvoNix.ViewModels.Concrete;
    using IxvoNix.ViewModels.Concrete.Service;
    using IxvoNix.WPF.Views.Logic;
    using IxvoNix.WPF.Views;
    using ViewModels;

    /// <summary>
    /// Interaction logic for MainWindow.xaml.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in ConstructViewModel and used as the DataContext; the handlers below read
        /// configurations, the current device and status-bar state from it.
        /// </summary>
        private EditorViewModel _mainViewModel;

        /// <summary>
        /// Kept as a field so that HandleUpdateCheckSuccessfull can use the same instance to test
        /// CanUpdate and start Update.
        /// </summary>
        private UpdateChecker _updateChecker;

        public MainWindow()
        {
            InitializeComponent();
            // If construction fails, the exception is logged and rethrown, so the window is never
            // created.
            ConstructViewModel();
            _updateChecker = new UpdateChecker();
            ViewModelDatabase.Load();
            // A null device gives the panel an initial view model until
            // AccesControlButton_MouseDown replaces it with one for the current device.
            AccessControlPanelInstance.DataContext = AccessControlPanelViewModelFactory.Create(null);
            // CheckUpdate runs on the thread pool. The continuation runs only when the check ran
            // to completion, so a faulted or cancelled check produces no prompt; t.Result is the
            // availability flag.
            Task.Run(_updateChecker.CheckUpdate).ContinueWith(t => this.HandleUpdateCheckSuccessfull(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Construct main window viewmodel, add event handlers.
        /// </summary>
        private void ConstructViewModel()
        {
            try
            {
                _mainViewModel = new EditorViewModel();
                // Both sub-view models raise the same incompatibility event with an array of
                // module infos, and one handler shows either in a dialog.
                _mainViewModel.ConnectionControlViewModel.ConfigurationIncompatibleError += this.ShowIncomptibilityErrorWindow;
                _mainViewModel.FactoryConfigurationsViewModel.ConfigurationIncompatibleError += this.ShowIncomptibilityErrorWindow;
                this.DataContext = _mainViewModel;
            }
            catch (Exception e)
            {
                Reporter.LogError("Error while constructing MainViewModel in " + e.TargetSite, null);
                Reporter.LogError("Error type " + e.GetType(), null);
                Reporter.LogError("Error Message " + e.Message, null);
                // Carriage returns are removed before splitting on '\n', so "\r\n" line endings
                // leave no trailing '\r'; each stack frame is logged as its own entry.
                foreach (var item in e.StackTrace.Replace("\r", string.Empty).Split('\n'))
                {
                    Reporter.LogError(item, null);
                }

                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Shows configuration incompatibility error window.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void ShowIncomptibilityErrorWindow(object sender, ResolverModuleInfo[] e)
        {
            // Invoke runs the dialog on the UI thread and blocks the raising thread until the
            // modal window closes, so the event can be raised from any thread.
            this.Dispatcher.Invoke(() =>
            {
                new ConfigurationIncompatibilityWindow { DataContext = e }.ShowDialog();
            });
        }

        /// <summary>
        /// Receives the update check's result and does nothing when no update is available. When an
        /// update exists but CanUpdate is false, it only logs an error.
        /// </summary>
        private void HandleUpdateCheckSuccessfull(bool isUpdateAvailable)
        {
            if (isUpdateAvailable)
            {
                if (_updateChecker.CanUpdate())
                {
                    // Only a Yes answer in the yes/no message box starts the update.
                    if (MessageBox.Show("Aktualizacja jest dostępna, czy chcesz ją zainstalować?", "IxvoNix: Aktualizacja", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        _updateChecker.Update();
                    }
                }
                else
                {
                    Reporter.LogError("There is update available, but AutoUpdater is missing", null);
                }
            }
        }

        private void ShowConsole_Click(object sender, RoutedEventArgs e)
        {
            // Several configurations can share one connection, so Distinct hands the console each
            // connection once; for example, three configurations on two connections give a
            // two-element array.
            var array = _mainViewModel.ConfigurationExplorerViewModel.CurrentConfigurations.Select(x => x.ConfObj.Connection).Distinct().ToArray();
            // Show is modeless, so several console windows can be open at once.
            new IxvoNix.WPF.Views.ConsoleWindow
            {
                DataContext = new IxvoNix.ViewModels.Concrete.Service.ConsoleWindowViewModel(array)
            }.Show();
        }

        private void ShowAboutAppWindowClick(object sender, RoutedEventArgs e)
        {
            var contextWindw = new AboutWindow();
            contextWindw.DataContext = new AboutAppViewModel();
            contextWindw.Show();
        }

        private void ShowAppDocumentationWindowClick(object sender, RoutedEventArgs e)
        {
            var contextWindw = new AppDocumentationView();
            contextWindw.DataContext = new AppDocumentationViewModel();

            contextWindw.Show();
        }

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            // The title-bar buttons replace system ones, so minimize, maximize and close are done
            // here.
            WindowState = WindowState.Minimized;
        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// StateChanged fires for every state change, including ones not made by the buttons, so
        /// the buttons are refreshed from the actual state here.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            RefreshMaximizeRestoreButton();
        }

        /// <summary>
        /// Exactly one of the maximize and restore buttons is visible at a time.
        /// </summary>
        private void RefreshMaximizeRestoreButton()
        {
            if (WindowState == WindowState.Maximized)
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

        private void AddConfigurationBorderButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left press opens the menu. RelativePoint with offsets (0, ActualHeight) puts
            // the menu's top-left corner at the button's bottom-left. Any other press is marked
            // handled so it goes no further.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                AddConfigurationBorderButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
                AddConfigurationBorderButton.ContextMenu.PlacementTarget = AddConfigurationBorderButton;
                AddConfigurationBorderButton.ContextMenu.HorizontalOffset = 0;
                AddConfigurationBorderButton.ContextMenu.VerticalOffset = AddConfigurationBorderButton.ActualHeight;
                AddConfigurationBorderButton.ContextMenu.IsOpen = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Toggles the chooser on a left press.
        /// </summary>
        private void ConfigBorderContainter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                if (ConfigurationChooserView.IsVisible == true)
                {
                    HideConfigurationChooser();
                }
                else
                {
                    ShowConfigurationChooser();
                }
            }

            // Always handled, so the press does not bubble on to outer handlers, such as one that
            // hides the chooser again.
            e.Handled = true;
        }

        /// <summary>
        /// Removal callback given to ConfigurationsChooserViewModel; arguments that are not a
        /// ModuleBaseViewModel are ignored.
        /// </summary>
        private void RemoveChoosenConfig(object obj)
        {
            ModuleBaseViewModel vm = obj as ModuleBaseViewModel;
            if (vm != null)
            {
                _mainViewModel.ConfigurationExplorerViewModel.RemoveConfigurationObject(vm);
            }
        }

        private void LoadChoosenConfig(object target)
        {
            // The overlay is hidden and the content re-enabled before the open request is
            // processed.
            HideConfigurationChooser();
            _mainViewModel.HandleConfigurationOpenRequest(target);
        }

        private void AccesControlButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Skipped when the panel already has focus. The offset column is as wide as the fetch
            // and write buttons together, and the panel is as wide as the access button, which
            // lines the panel up under that button.
            if (e.ChangedButton == MouseButton.Left && !AccessControlPanelInstance.IsFocused)
            {
                AccessPanelOffsetColumn.Width = new GridLength(FetchConfigurationButton.ActualWidth + WriteonfigurationButton.ActualWidth);
                AccessControlPanelInstance.Width = AccesControlButton.ActualWidth;
                FocusManager.SetFocusedElement(this, AccessControlPanelInstance);
                var device = _mainViewModel.ConfigurationExplorerViewModel.CurrentDevice;
                // A fresh view model is built for the device current at click time.
                AccessControlPanelInstance.DataContext = AccessControlPanelViewModelFactory.Create(device);
                // Marked handled so the window-level handler does not move focus back to the
                // window.
                e.Handled = true;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click elsewhere takes focus off the access panel and closes the chooser.
            FocusManager.SetFocusedElement(this, this);

            if (ConfigurationChooserView.IsVisible == true)
            {
                HideConfigurationChooser();
            }
        }

        private void MainStatusBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks in the right fifth of the status bar toggle the log; at a width of 500,
            // X must be at least 400.
            if (e.GetPosition(MainStatusBar).X >= 0.8 * MainStatusBar.ActualWidth)
            {
                if (LoggedEntriesContainter.IsVisible == true)
                {
                    LoggedEntriesContainter.Visibility = Visibility.Collapsed;
                    // The container's visibility and the view model's ShowEntries flag change
                    // together, so they stay in agreement.
                    _mainViewModel.StatusBarVM.ShowEntries = false;
                }
                else
                {
                    LoggedEntriesContainter.Visibility = Visibility.Visible;
                    _mainViewModel.StatusBarVM.ShowEntries = true;
                }
            }
        }

        private void BelrotoOpenMenu_Click(object sender, RoutedEventArgs args)
        {
            new BelrotoMainWindow
            {
                DataContext = new BelrotoViewModel()
            }.Show();
        }

        private void ShowConfigurationChooser()
        {
            // The chooser view model is rebuilt on every opening from the current collection, with
            // the load and remove callbacks.
            var collection = _mainViewModel.ConfigurationExplorerViewModel.CurrentConfigurations;
            ConfigurationChooserView.Visibility = Visibility.Visible;
            FocusManager.SetFocusedElement(ConfigurationChooserView, ConfigurationChooserView);
            ConfigurationChooserView.DataContext = new ConfigurationsChooserViewModel(collection, LoadChoosenConfig, RemoveChoosenConfig);
            ConfigurationExplorerView.Visibility = Visibility.Hidden;

            // The content behind the chooser is dimmed to 20% opacity and disabled;
            // HideConfigurationChooser restores both.
            ConfigurationContent.Opacity = 0.2;
            AdditionalInfoSideBar.Opacity = 0.2;

            ConfigurationContent.IsEnabled = false;
            AdditionalInfoSideBar.IsEnabled = false;

            // HideConfigurationChooser does not reopen the expander.
            AdditionalInfoSideBar.HideExpander();
        }

        private void Menu_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Preview fires before the menu handles the press, so the chooser closes whenever the
            // menu is used.
            HideConfigurationChooser();
        }

        private void HideConfigurationChooser()
        {
            // Reapplies the default state, so calling it while the chooser is already hidden
            // changes nothing visible.
            ConfigurationChooserView.Visibility = Visibility.Hidden;
            ConfigurationExplorerView.Visibility = Visibility.Visible;

            ConfigurationContent.Opacity = 1;
            AdditionalInfoSideBar.Opacity = 1;

            ConfigurationContent.IsEnabled = true;
            AdditionalInfoSideBar.IsEnabled = true;
        }

        private void ShowLogicConfigurator_Click(object sender, RoutedEventArgs e)
        {
            // Passes the first configuration that implements IManagesPlc, or null when there is
            // none.
            IxvoNix.Logic.LogicConfiguratorMainViewModel mainViewModel = new IxvoNix.Logic.LogicConfiguratorMainViewModel((
                from x in _mainViewModel.ConfigurationExplorerViewModel.CurrentConfigurations.OfType<IManagesPlc>()
                 select x).FirstOrDefault());
            new LogicConfiguratorMainWindow
            {
                DataContext = mainViewModel
            }.Show();
        }
    }
}
