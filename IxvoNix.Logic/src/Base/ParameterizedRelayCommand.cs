/*
 * A command whose action takes a typed parameter. Execute first raises CommandExecutionRequested,
 * then runs ExecutedAction with the parameter cast to T, then raises CommandExecuted. Each event
 * starts with an empty handler, so raising one never meets null. When no predicate is given,
 * CanExecute always returns true.
 */
using System;
using System.Windows.Input;

namespace IxvoNix.Logic.Base
{
    public class ParameterizedRelayCommand<T> : ICommand
    {
        public Action<T> ExecutedAction { get; set; }
        public Predicate<object> CanExecutePredicate { get; set; }

        public event EventHandler CommandExecuted = new EventHandler( ( sender, e ) => { } );
        public event EventHandler CanExecuteChanged = new EventHandler( ( sender, e ) => { } );
        public event EventHandler CommandExecutionRequested = new EventHandler( ( sender, e ) => { } );

        public ParameterizedRelayCommand(Action<T> action, Predicate<object> predicate = null)
        {
            if(predicate == null)
            {
                predicate = param => true;
            }

            ExecutedAction = action;
            CanExecutePredicate = predicate;
        }

        public bool CanExecute(object parameter)
        {
            return CanExecutePredicate(parameter);
        }

        public void Execute(object parameter)
        {
            CommandExecutionRequested(this, EventArgs.Empty);
            // The cast throws InvalidCastException when the parameter is not a T. If the action
            // throws, CommandExecuted is not raised.
            ExecutedAction((T)parameter);
            CommandExecuted(this, EventArgs.Empty);
        }
    }
}
