using System;
using System.Threading.Tasks;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    /// <summary>
    /// Creates the studio's commands, so that their executions can be reported to analytics.
    /// </summary>
    public interface ICommandFactory
    {
        Command CreateCommand(Action execute, Func<bool> canExecute = null);

        Command<T> CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute = null);

        TaskCommand CreateTaskCommand(Func<Task> execute, Func<bool> canExecute = null);

        TaskCommand<T> CreateTaskCommand<T>(Func<T, Task> execute, Func<T, bool> canExecute = null);
    }
}
