using System;
using System.Threading.Tasks;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    /// <summary>
    /// A command whose work is a task. Executed through ICommand, the task is started and not
    /// awaited; a failure of it is traced.
    /// </summary>
    public class TaskCommand : CommandBase, IAsyncCommandBase, UiPath.Studio.Contracts.IAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public TaskCommand(Func<Task> execute, Func<bool> canExecute = null, Action<string> trackAction = null)
            : base(trackAction)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>A command whose work takes a cancellation token; the command passes none.</summary>
        public TaskCommand(Func<System.Threading.CancellationToken, Task> execute, Func<bool> canExecute = null, Action<string> trackAction = null)
            : this(() => execute(System.Threading.CancellationToken.None), canExecute, trackAction)
        {
        }

        /// <summary>
        /// A command whose availability is asked asynchronously: CanExecute answers the last answer (false until the
        /// first one) and asks again, raising CanExecuteChanged when the answer changes.
        /// </summary>
        public TaskCommand(Func<Task> execute, Func<Task<bool>> canExecuteAsync, Action<string> trackAction = null)
            : base(trackAction)
        {
            _execute = execute;
            _canExecuteAsync = canExecuteAsync;
        }

        private readonly Func<Task<bool>> _canExecuteAsync;
        private bool _lastCanExecute;

        public bool CanExecute()
        {
            if (_canExecuteAsync != null)
            {
                _ = RefreshCanExecuteAsync();
                return _lastCanExecute;
            }

            return _canExecute?.Invoke() ?? true;
        }

        private async Task RefreshCanExecuteAsync()
        {
            bool canExecute;
            try
            {
                canExecute = await _canExecuteAsync();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.ToString());
                canExecute = false;
            }

            if (canExecute != _lastCanExecute)
            {
                _lastCanExecute = canExecute;
                RaiseCanExecuteChanged();
            }
        }

        public Task ExecuteAsync()
        {
            TrackExecution();
            return _execute();
        }

        Task UiPath.Studio.Contracts.IAsyncCommand.ExecuteAsync(object parameter) => ExecuteAsync();

        public override bool CanExecute(object parameter) => CanExecute();

        public override void Execute(object parameter)
        {
            if (OnExecuting(parameter))
            {
                TaskCommandRunner.Run(ExecuteAsync);
            }
        }

        /// <summary>Starts the command without a parameter.</summary>
        public void Execute() => Execute(null);
    }

    public class TaskCommand<T> : CommandBase, UiPath.Studio.Contracts.IAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public TaskCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, Action<string> trackAction = null)
            : base(trackAction)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Whether the command can run without a parameter (with the type's default one).</summary>
        public bool CanExecute() => CanExecute(default(T));

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        public Task ExecuteAsync(T parameter)
        {
            TrackExecution();
            return _execute(parameter);
        }

        Task UiPath.Studio.Contracts.IAsyncCommand.ExecuteAsync(object parameter) => ExecuteAsync(ToParameter<T>(parameter));

        public override bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        public override void Execute(object parameter)
        {
            if (OnExecuting(parameter))
            {
                // Executed is raised once the task has run (not when it failed).
                TaskCommandRunner.Run(async () =>
                {
                    await ExecuteAsync(ToParameter<T>(parameter));
                    OnExecuted(parameter);
                });
            }
        }
    }

    internal static class TaskCommandRunner
    {
        public static async void Run(Func<Task> execute)
        {
            try
            {
                await execute();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.ToString());
            }
        }
    }
}
