/*
 * Takes profiling settings from the start options and uploads results under a cancellation token.
 */
using UiPath.Executor.Debugger.Client.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface ISignalrProfilingService
{
    void Configure(ExecutionStartOptionsSlim startOptions);

    Task UploadResults(CancellationToken cancellationToken);
}
