/*
 * Profiling service that ignores its configuration and reports each upload as already complete.
 */
using UiPath.Executor.Debugger.Client.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class NoOpSignalrProfilingService : ISignalrProfilingService
{
    public void Configure(ExecutionStartOptionsSlim startOptions)
    {
    }

    public Task UploadResults(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
