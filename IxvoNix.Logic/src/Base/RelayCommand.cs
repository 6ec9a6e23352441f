/*
 * A command whose action takes no parameter: Execute ignores its argument, runs ExecutedAction and
 * then raises CommandExecuted. The events start with empty handlers, so raising them never meets
 * null. A null predicate becomes one that always returns true.
 */
using System;
using System.Windows.Input;

namespace IxvoNix.Logic.Base
{
    public class RelayCommand : ICommand
    {
        public Action ExecutedAction { get; set; }
        public Predicate<object> CanExecutePredicate { get; set; }

        public event EventHandler CommandExecuted = new EventHandler((sender, e) => { });
        public event EventHandler CanExecuteChanged = new EventHandler((sender, e) => { });

        public RelayCommand(Action action, Predicate<object> predicate = null)
        {
            ExecutedAction = action;

            if (predicate == null)
                predicate = param => true;

            CanExecutePredicate = predicate;
        }

        public bool CanExecute(object parameter)
        {
            return CanExecutePredicate(parameter);
        }

        public void Execute(object parameter = null)
        {
            ExecutedAction();
            CommandExecuted(this, EventArgs.Empty);
        }
    }
}
