using System;
using System.Windows.Input;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    /// <summary>
    /// Base of the studio's commands: re-query of CanExecute on demand, and the action name that
    /// an execution is reported under, when one is set.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        private readonly Action<string> _trackAction;

        protected CommandBase(Action<string> trackAction)
        {
            _trackAction = trackAction;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>The name that each execution is reported to analytics under; null reports nothing.</summary>
        public string AnalyticsActionName { get; set; }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        protected void TrackExecution()
        {
            if (AnalyticsActionName != null)
            {
                _trackAction?.Invoke(AnalyticsActionName);
            }
        }

        protected static T ToParameter<T>(object parameter) => parameter is T value ? value : default(T);
    }
}
