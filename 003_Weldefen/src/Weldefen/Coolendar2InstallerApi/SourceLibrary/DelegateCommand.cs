/*
 * Adapts an action and an optional predicate to ICommand for WPF bindings. Both ignore the command
 * parameter.
 */
using System;
using System.Windows.Input;

namespace Weldefen.Coolendar2InstallerApi.SourceLibrary
{
    /// <summary>
    /// Command that runs an action. Its state is requeried through
    /// <see cref="CommandManager.RequerySuggested"/>, which the applications raise on a timer.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Subscribers go straight to CommandManager.RequerySuggested, which holds its handlers
        /// weakly. A handler therefore stays attached only while something else references it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
