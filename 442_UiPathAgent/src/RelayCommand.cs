using System;
using System.Diagnostics;
using System.Windows.Input;

namespace UiPath.Agent
{
    /// <summary>
    /// ICommand that runs a delegate; a failure is traced and shown to the user instead of
    /// reaching the dispatcher, as RelayAsyncCommand does for async delegates.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        private readonly IDisplayMessage _displayMessage;

        public RelayCommand(IDisplayMessage displayMessage, Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _displayMessage = displayMessage;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            try
            {
                _execute(parameter);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                _displayMessage?.ShowError(e);
            }
        }
    }
}
