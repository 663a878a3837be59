/*
 * Protocol adapter that reuses the latest debugger adapter but turns command splitting off. It
 * sends the start command with the start options carried in Argument1 of a generic executor
 * command.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

public class DebugSignalrProtocolAdapterV21(ISignalrCommandExecutor commandExecutor) : DebugSignalrProtocolAdapterLatest(commandExecutor)
{
    public override bool UseCommandSplitting => false;
    public override Task ExecuteStartCommandAsync(ExecutionStartOptionsSlim startOptions, CancellationToken cancellationToken = default)
    {
        UiPath.Executor.Debugger.Client.SignalR.Models.ExecutorCommand<ExecutionStartOptionsSlim> command = new UiPath.Executor.Debugger.Client.SignalR.Models.ExecutorCommand<ExecutionStartOptionsSlim>()
        {
            Argument1 = startOptions
        };
        // Sent as a Start command through the inherited helper that expects no result value.
        return ExecuteCommandWithoutResultAsync(ExecutorCommandType.Start, command, cancellationToken);
    }
}
