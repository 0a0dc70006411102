/*
 * Adapts delegates to WPF's ICommand so a view model can expose an action and an optional enabling
 * rule for binding.
 */
using System;
using System.Windows.Input;

namespace ASSIST_Plus.Extensions
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly System.Predicate<object> canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        { }

        public RelayCommand(Action<object> execute, System.Predicate<object> canExecute)
        {
            // Rejects a null action at construction, so Execute can call it without a null check.
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled. Otherwise the predicate decides for
            // the given parameter.
            return canExecute == null || canExecute(parameter);
        }

        /// <summary>
        /// Subscribing forwards to CommandManager.RequerySuggested, so WPF asks CanExecute again
        /// whenever it suggests a requery, for example after input or focus changes, and no
        /// explicit raise is needed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
