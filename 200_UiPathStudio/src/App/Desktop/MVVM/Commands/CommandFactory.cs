using System;
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    /// <summary>
    /// Creates commands whose executions are reported to the analytics provider under their
    /// action name (see WithAnalytics).
    /// </summary>
    public class CommandFactory : ICommandFactory
    {
        private readonly IAnalyticsProvider _analyticsProvider;

        public CommandFactory(IAnalyticsProvider analyticsProvider)
        {
            _analyticsProvider = analyticsProvider;
        }

        public Command CreateCommand(Action execute, Func<bool> canExecute = null)
            => new Command(execute, canExecute, TrackAction) { TrackActionWithValue = TrackAction };

        public Command<T> CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute = null)
            => new Command<T>(execute, canExecute, TrackAction) { TrackActionWithValue = TrackAction };

        public TaskCommand CreateTaskCommand(Func<Task> execute, Func<bool> canExecute = null)
            => new TaskCommand(execute, canExecute, TrackAction) { TrackActionWithValue = TrackAction };

        public TaskCommand<T> CreateTaskCommand<T>(Func<T, Task> execute, Func<T, bool> canExecute = null)
            => new TaskCommand<T>(execute, canExecute, TrackAction) { TrackActionWithValue = TrackAction };

        private void TrackAction(string actionName) => _analyticsProvider?.TrackAction(actionName);

        private void TrackAction(string actionName, string value) => _analyticsProvider?.TrackAction(actionName, value);
    }
}
