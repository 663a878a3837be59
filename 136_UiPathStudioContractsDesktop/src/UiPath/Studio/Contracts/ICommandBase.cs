using System.Windows.Input;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A studio command, as the contracts hand it out (menu entries, buttons, managers' commands).
    /// </summary>
    public interface ICommandBase : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// A command whose run can be awaited.
    /// </summary>
    public interface IAsyncCommand
    {
        System.Threading.Tasks.Task ExecuteAsync(object parameter);
    }

    /// <summary>
    /// An awaitable studio command whose parameter is of the given type.
    /// </summary>
    public interface IAsyncCommand<T> : ICommandBase, IAsyncCommand
    {
        bool CanExecute(T parameter);

        System.Threading.Tasks.Task ExecuteAsync(T parameter);

        /// <summary>Raised after the command has run through <see cref="ICommand.Execute"/>.</summary>
        event System.EventHandler<UiPath.Studio.Contracts.MVVM.Commands.CommandExecutedEventArgs> Executed;
    }
}

namespace UiPath.Studio.Contracts.Desktop
{
    public static class CommandBaseExtensions
    {
        /// <summary>
        /// Runs the command and gives its run to await; a command that can't be awaited is run
        /// and the task is already complete.
        /// </summary>
        public static System.Threading.Tasks.Task ExecuteAsync(this ICommandBase command, object parameter)
        {
            if (command is IAsyncCommand asyncCommand)
            {
                return asyncCommand.ExecuteAsync(parameter);
            }

            command.Execute(parameter);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>Whether the command can run without a parameter.</summary>
        public static bool CanExecute(this ICommandBase command) => command.CanExecute(null);

        /// <summary>Runs the command without a parameter.</summary>
        public static void Execute(this ICommandBase command) => command.Execute(null);
    }
}
