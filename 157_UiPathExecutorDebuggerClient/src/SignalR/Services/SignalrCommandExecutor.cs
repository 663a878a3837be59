/*
 * Sends commands over the hub connection and matches replies to requests by id.
 * ExecuteWaitResultAsync gives each request a new id, registers a completion source under it,
 * sends, and waits up to ten seconds. SetCommandResult, called when a reply arrives, completes
 * that source with the value or the exception. On the reply side, ExecuteAsync<T> and
 * ExecuteForwardExceptionAsync run local work and send its result back under the incoming id.
 * CancelCommands cancels every pending wait.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Threading;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.Shared;
using Newtonsoft.Json;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public class SignalrCommandExecutor: ISignalrCommandExecutor
    {
        private const int CommandResultTimeoutInMilliseconds = 10_000;

        /// <summary>
        /// Incremented atomically, so concurrent requests never share an id.
        /// </summary>
        private int _nextCommandId;
        private readonly ConcurrentDictionary<int, TaskCompletionSource<object>> _ackTaskCompletionSources;

        private readonly IDebugHubConnection _hubConnection;
        
        public SignalrCommandExecutor(IDebugHubConnection hubConnection)
        {
            _hubConnection = hubConnection;
            _ackTaskCompletionSources = new ConcurrentDictionary<int, TaskCompletionSource<object>>();
        }

        public Task ExecuteAsync(ExecutorCommandType commandType, ExecutorCommand command, CancellationToken cancellationToken = default)
            => _hubConnection.SendCommandAsync(commandType, command, cancellationToken);
        
        public async Task ExecuteAsync<T>(ExecutorCommandType commandType, int commandId, Func<Task<T>> execute)
            => await ExecuteAsync(commandType, new ExecutorCommand<T> { Id = commandId, Argument1 = await execute() }); 
        
        /// <summary>
        /// The id is null only when the JSON deserializes to a null object; a JSON object without
        /// Id gives 0.
        /// </summary>
        public async Task ExecuteForwardExceptionAsync(ExecutorCommandType commandType, string jsonCommand, Func<Task> execute) => 
            await ExecuteForwardExceptionAsync(commandType, JsonConvert.DeserializeObject<ExecutorCommand>(jsonCommand)?.Id, execute);
        
        public async Task ExecuteForwardExceptionAsync(ExecutorCommandType commandType, int? commandId, Func<Task> execute)
        {
            if(!commandId.HasValue)
            {
                // Without an id no reply is expected, so exceptions from execute propagate to the
                // caller.
                await execute();
                return;
            }

            await ExecuteAsync(commandType, commandId.Value, async () =>
            {
                try
                {
                    await execute();
                    return null;
                }
                catch (Exception ex)
                {
                    ex.Trace();
                    // The failure is sent back as a new Exception carrying only the message,
                    // instead of being thrown here.
                    return new Exception(ex.Message);
                }
            });
        }

        public async Task<T> ExecuteWaitResultAsync<T>(ExecutorCommandType commandType, ExecutorCommand command, CancellationToken cancellationToken = default)
            where T : class
        {
            command.Id = Interlocked.Increment(ref _nextCommandId);
            // The source is registered before sending, so a fast reply can find it.
            _ackTaskCompletionSources[command.Id] = new TaskCompletionSource<object>();
            
            try
            {
                await ExecuteAsync(commandType, command, cancellationToken);
                // The as cast yields null when the reply has another type.
                return await WaitForCommandResultAsync(command.Id, cancellationToken) as T;
            }
            finally
            {
                // Removal in finally covers timeout, cancellation and errors; a reply arriving
                // later finds no source and is only logged.
                RemoveAckTaskCompletionSource(command.Id);
            }
        }
        
        public void SetCommandResult<T>(ExecutorCommand<T> command)
        {
            if(!_ackTaskCompletionSources.TryGetValue(command.Id, out var tcs))
            {
                Trace.TraceError($"{nameof(SetCommandResult)} Failed to find command {command.Id}");
                return;
            }

            // An exception payload faults the wait, so the awaiting caller sees it thrown. TrySet
            // fails only when the source has already finished, for example after cancellation.
            if(command.Argument1 is Exception ex && tcs.TrySetException(ex)) return;

            if(command.Argument1 is not Exception && tcs.TrySetResult(command.Argument1)) return;
            
            Trace.TraceError($"{nameof(SetCommandResult)} Failed to set result for command {command.Id}");
        }

        public void CancelCommands()
        {
            foreach (var commandId in _ackTaskCompletionSources.Keys)
            {
                // A cancelled source makes the waiter's WaitWithTimeoutAsync throw
                // OperationCanceledException.
                _ackTaskCompletionSources[commandId].TrySetCanceled();
            }
        }

        private async Task<object> WaitForCommandResultAsync(int commandId, CancellationToken cancellationToken = default) =>
            await _ackTaskCompletionSources[commandId].Task.WaitWithTimeoutAsync(CommandResultTimeoutInMilliseconds, cancellationToken);

        private void RemoveAckTaskCompletionSource(int commandId)
        {
            if(!_ackTaskCompletionSources.TryRemove(commandId, out _))
            {
                Trace.TraceError($"{nameof(WaitForCommandResultAsync)} Failed to remove {nameof(TaskCompletionSource<object>)} for command {commandId}");
            }
        }
    }
}
