using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services
{
    /// <summary>
    /// Sends the studio's debugger commands to a runner, and reads its notifications, in the form of one
    /// version of the SignalR debugging protocol.
    /// </summary>
    public interface IDebugSignalrProtocolAdapter
    {
        /// <summary>Prepares the adapter for a new session.</summary>
        void Setup();

        Task ExecuteStartCommandAsync(ExecutionStartOptionsSlim startOptions, CancellationToken cancellationToken = default);

        Task ExecuteStepOutCommandAsync();

        Task ExecuteCommandWithoutResultAsync(ExecutorCommandType commandType, ExecutorCommand command = null, CancellationToken cancellationToken = default);

        ExecutorCommand<TrackReceivedArgs> GetTrackRecordCommand(string jsonCommand);

        ExecutorCommand<ExceptionReceivedArgs> GetExceptionRecordCommand(string jsonCommand);

        ExecutorCommand<LocalsArgs> GetLocalsCommand(string jsonCommand);
    }

    /// <summary>Gives the protocol adapter for the runner's protocol version.</summary>
    public interface IDebugSignalrProtocolAdapterFactory
    {
        IDebugSignalrProtocolAdapter Create(Version version);
    }
}
