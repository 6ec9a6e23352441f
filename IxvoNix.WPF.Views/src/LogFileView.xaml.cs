/*
 * Renders a LogFileViewModel's log entries into a rich text box, colouring error entries red and
 * all others forest green. The whole box is rebuilt whenever the view model raises a LogEntries
 * change. The view model is attached on Loaded and again on each data context change, with the
 * previous subscription removed first. Pressing Return in the entry-count box pushes the count to
 * the view model and starts its reload command.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels;
using IxvoNix.ViewModels.Concrete.Service;
using IxvoNix.ViewModels.Misc;
using IxvoNix.WPF.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// Interaction logic for LogFileView.xaml
    /// </summary>
    public partial class LogFileView : UserControl
    {
        private readonly Color ERROR_TEXT_COLOR = Colors.Red;
        private readonly Color DEFAULT_TEXT_COLOR = Colors.ForestGreen;
        private LogFileViewModel _viewModel;
        public LogFileView()
        {
            InitializeComponent();
            Loaded += LogFileView_Loaded;
            DataContextChanged += LogFileView_DataContextChanged;
        }

        private void LogFileView_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeViewModel();
        }

        private void LogFileView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old view model stops its LogEntries changes from redrawing
            // the box after the context has moved on.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ChangeViewModel();
        }

        private void ChangeViewModel()
        {
            // A null context is ignored; any other context than LogFileViewModel throws here.
            if (DataContext == null)
                return;
            _viewModel = DataContext as LogFileViewModel ??
                throw new ArgumentException("Invalid data context for LogFileView");
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            if (_viewModel.LogEntries != null)
                LoadLogIntoTextBox(_viewModel.LogEntries);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LogFileViewModel.LogEntries))
                LoadLogIntoTextBox(_viewModel.LogEntries);
        }

        private void LoadLogIntoTextBox(IEnumerable<LogEntry> entries)
        {
            // Each step runs through Dispatcher.Invoke, so a PropertyChanged raised on another
            // thread can still update the box, one synchronous dispatch per line. Clearing first
            // means a reload replaces the old text rather than appending to it.
            Dispatcher.Invoke(LogBox.Document.Blocks.Clear);
            AppendLine(string.Empty, DEFAULT_TEXT_COLOR);
            foreach (var entry in entries)
            {
                AppendLine(entry.Content, entry.Type == LOG_ENTRY_TYPE.ERROR ? ERROR_TEXT_COLOR : DEFAULT_TEXT_COLOR);
            }
            Dispatcher.Invoke(LogBox.ScrollToEnd);
        }


        private void AppendLine(string text, Color color)
        {
            Dispatcher.Invoke(() => LogBox.AppendText(text + Environment.NewLine, color));
        }

        private void EntriesToDisplayUpDown_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // An empty up-down gives 0 through GetValueOrDefault. The command's asynchronous
                // work is started but not awaited, so the key handler returns at once.
                _viewModel.EntriesToDisplay = EntriesToDisplayUpDown.Value.GetValueOrDefault();
                _viewModel.LoadNewLogFileCommand.ExecuteAsync();
            }
        }
    }
}
