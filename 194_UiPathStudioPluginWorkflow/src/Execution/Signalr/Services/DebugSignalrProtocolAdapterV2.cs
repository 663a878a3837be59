/*
 * Adapter for protocol 2.0.0: it behaves like the 2.1 adapter, except that commands with no
 * expected result are sent with the executor's ExecuteAsync.
 */
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

public class DebugSignalrProtocolAdapterV2 : DebugSignalrProtocolAdapterV21
{
    public DebugSignalrProtocolAdapterV2(ISignalrCommandExecutor commandExecutor)
        : base(commandExecutor)
    {
    }

    /// <summary>
    /// Unlike the base, a null command is passed on as is rather than replaced with an empty one.
    /// </summary>
    public override Task ExecuteCommandWithoutResultAsync(ExecutorCommandType commandType, ExecutorCommand command = null, CancellationToken cancellationToken = default)
        => _commandExecutor.ExecuteAsync(commandType, command, cancellationToken);
}
