/*
 * Adapts an async delegate to WPF's ICommand, with its availability re-queried through
 * CommandManager. Execute is async void, so it returns to the caller at the first await.
 * Exceptions from the task are caught, traced and shown through the optional message display
 * rather than reaching the dispatcher.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Shared;

namespace UiPath.Agent
{
    public class RelayAsyncCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Predicate<object> _canExecute;
        private readonly IDisplayMessage _displayMessage;
        private readonly bool _showInnermostException;
        
        public RelayAsyncCommand(IDisplayMessage displayMessage, Func<object, Task> execute)
            : this(displayMessage, execute, null)
        {
        }

        public RelayAsyncCommand(IDisplayMessage displayMessage, Func<object, Task> execute, Predicate<object> canExecute, bool showInnermostException = false)
        {
            // Only execute is required: a null canExecute means the command is always enabled, and
            // a null display means errors are only traced.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _displayMessage = displayMessage;
            _showInnermostException = showInnermostException;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so WPF rechecks CanExecute
            // on its own input and focus events.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public async void Execute(object parameter)
        {
            try
            {
                await _execute(parameter);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // When the flag is set, the innermost exception is shown, meaning the deepest
                // cause beneath any wrapping exceptions.
                _displayMessage?.ShowError(_showInnermostException ? e.GetInnermostException() : e);
            }
        }
    }
}
