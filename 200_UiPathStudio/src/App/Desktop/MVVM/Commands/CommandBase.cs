using System;
using System.Windows.Input;
using UiPath.Studio.Contracts.MVVM.Commands;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    /// <summary>
    /// Base of the studio's commands: re-query of CanExecute on demand, and the action name that
    /// an execution is reported under, when one is set.
    /// </summary>
    public abstract class CommandBase : UiPath.Studio.Contracts.ICommandBase
    {
        private readonly Action<string> _trackAction;

        protected CommandBase(Action<string> trackAction)
        {
            _trackAction = trackAction;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>Raised before each execution; a handler that sets Cancel stops it.</summary>
        public event EventHandler<CommandCanceledEventArgs> Executing;

        /// <summary>Raised after the command has run.</summary>
        public event EventHandler<CommandExecutedEventArgs> Executed;

        /// <summary>The name that each execution is reported to analytics under; null reports nothing.</summary>
        public string AnalyticsActionName { get; set; }

        /// <summary>The command opens a page: its action is tracked as the page's load.</summary>
        public bool IsPageLoadEvent { get; set; }

        /// <summary>The value reported with each execution's action (read when the command runs); null reports none.</summary>
        public Func<string> AnalyticsValue { get; set; }

        /// <summary>Reports an action with its value (set by the command factory).</summary>
        internal Action<string, string> TrackActionWithValue { get; set; }

        /// <summary>The UI thread's dispatcher that CanExecuteChanged is raised on, when the host sets one (a plug-in's own domain does).</summary>
        public static UiPath.Studio.Contracts.Desktop.MVVM.IDispatcherService GlobalDispatcherService { get; set; }

        public void RaiseCanExecuteChanged()
        {
            var dispatcher = GlobalDispatcherService;
            if (dispatcher == null)
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                return;
            }

            dispatcher.Invoke(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>Raises Executing; false when a handler cancelled the execution.</summary>
        protected bool OnExecuting(object parameter)
        {
            var args = new CommandCanceledEventArgs(parameter);
            Executing?.Invoke(this, args);
            return !args.Cancel;
        }

        protected void OnExecuted(object parameter) => Executed?.Invoke(this, new CommandExecutedEventArgs(parameter));

        protected void TrackExecution()
        {
            if (AnalyticsActionName == null)
            {
                return;
            }

            if (AnalyticsValue != null && TrackActionWithValue != null)
            {
                TrackActionWithValue(AnalyticsActionName, AnalyticsValue());
            }
            else
            {
                _trackAction?.Invoke(AnalyticsActionName);
            }
        }

        protected static T ToParameter<T>(object parameter) => parameter is T value ? value : default(T);
    }
}
