/*
 * Wraps a required action and an optional predicate as a WPF ICommand. Execute forwards the
 * parameter to the action, and CanExecute asks the predicate. Requery notifications come from
 * CommandManager instead of being raised here.
 */
using System;
using System.Windows.Input;

namespace ExcelAddIn1.Commands
{
    public class BaseCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public BaseCommand(Action<object> execute) : this(execute, null) { }

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go to the static CommandManager event, so WPF re-checks CanExecute whenever
            // it suggests a requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
