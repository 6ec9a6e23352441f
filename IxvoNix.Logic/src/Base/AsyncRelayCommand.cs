using System;
using System.Threading.Tasks;
using System.Windows.Input;
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Command.Base
{
    /// <summary>
    /// Command running an asynchronous action. It cannot execute again while a run is in progress.
    /// </summary>
    public class AsyncRelayCommand : ParameterizedAsyncRelayCommand<object>
    {
        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
            : base(execute == null ? throw new ArgumentNullException(nameof(execute)) : _ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }

        public Task ExecuteAsync() => ExecuteAsync(null);
    }

    /// <summary>
    /// Command running an asynchronous action on the command parameter cast to T. It cannot
    /// execute again while a run is in progress.
    /// </summary>
    public class ParameterizedAsyncRelayCommand<T> : ICommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;
        private bool _isExecuting;

        public event EventHandler CanExecuteChanged;

        public ParameterizedAsyncRelayCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return !_isExecuting && (_canExecute?.Invoke((T)parameter) ?? true);
        }

        public async Task ExecuteAsync(T parameter)
        {
            _isExecuting = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);

            try
            {
                await _execute(parameter);
            }
            finally
            {
                _isExecuting = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs from the view, where nobody awaits it: a failure or a cancellation is reported
        /// instead of ending the program.
        /// </summary>
        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync((T)parameter);
            }
            catch (Exception ex)
            {
                Reporter.LogError("Command failed.", ex);
            }
        }
    }
}
