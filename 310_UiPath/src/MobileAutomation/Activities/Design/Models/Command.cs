/*
 * Implements ICommand by wrapping either a parameterless or a parameter-taking pair of execute and
 * can-execute delegates, chosen by which constructor is used.
 */
using System;
using System.Windows.Input;

namespace UiPath.MobileAutomation.Activities.Design.Models
{
    public class Command : ICommand
    {
        private readonly Action _executeAction;
        private readonly Func<bool> _canExecuteFunc;

        private readonly Action<object> _executeActionWithParameter;
        private readonly Func<object, bool> _canExecuteWithParameterFunc;

        public Command(Action execute, Func<bool> canExecute = null)
        {
            _executeAction = execute;
            _canExecuteFunc = canExecute;
        }

        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _executeActionWithParameter = execute;
            _canExecuteWithParameterFunc = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// A parameterless predicate takes priority when present. Otherwise the parameter predicate
        /// decides, and having no predicate at all means the command can always run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_canExecuteFunc != null)
            {
                return _canExecuteFunc();
            }

            return _canExecuteWithParameterFunc == null || _canExecuteWithParameterFunc(parameter);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            // Both calls use null-conditional invocation, so only the action given to the
            // constructor runs. If that action was null, nothing runs but the event below still
            // fires.
            _executeAction?.Invoke();

            _executeActionWithParameter?.Invoke(parameter);

            // Raised after every permitted run so that bound controls query CanExecute again.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
