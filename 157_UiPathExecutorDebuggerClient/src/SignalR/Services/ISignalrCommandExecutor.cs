/*
 * Runs commands of a given type, either as delegates keyed by command id or JSON, or as command
 * objects. It can wait for a typed result that SetCommandResult supplies, and CancelCommands stops
 * outstanding commands.
 */
using System;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public interface ISignalrCommandExecutor
    {
        Task ExecuteAsync<T>(ExecutorCommandType commandType, int commandId, Func<Task<T>> execute);

        Task ExecuteForwardExceptionAsync(ExecutorCommandType commandType, string jsonCommand, Func<Task> execute);

        /// <summary>
        /// The id is nullable here, unlike the int id of the generic ExecuteAsync.
        /// </summary>
        Task ExecuteForwardExceptionAsync(ExecutorCommandType commandType, int? commandId, Func<Task> execute);

        Task ExecuteAsync(ExecutorCommandType commandType, ExecutorCommand command, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// T is restricted to reference types.
        /// </summary>
        Task<T> ExecuteWaitResultAsync<T>(ExecutorCommandType commandType, ExecutorCommand command, System.Threading.CancellationToken cancellationToken = default) where T : class;

        void SetCommandResult<T>(ExecutorCommand<T> command);

        void CancelCommands();
    }
}
