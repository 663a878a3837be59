/*
 * Lets a caller await the end of an agent session. The task from StartAsync completes normally
 * when StopAsync runs, or faults with the base class's held exception when the peer-inactivity
 * timer fires; both paths run ExecuteStopAsync first.
 */
using UiPath.Executor.Debugger.Client.SignalR.Services;
namespace UiPath.RemoteDebugging.Agent.SignalR;

public class AgentExecutionLifetimeSupervisor : ExecutionLifetimeSupervisor
{
    private readonly TaskCompletionSource _finishTaskCompletionSource;

    public AgentExecutionLifetimeSupervisor(Func<Exception?, Task> stopAsync) : base(stopAsync)
    {
        _finishTaskCompletionSource = new TaskCompletionSource();
    }

    public Task StartAsync() => _finishTaskCompletionSource.Task;

    public async Task StopAsync()
    {
        StopTimer();
        _triggeringException = null;
        await ExecuteStopAsync();
        // TrySetResult and TrySetException do not throw if the other path already completed the
        // task, so whichever path finishes first decides the outcome.
        _finishTaskCompletionSource.TrySetResult();
    }

    protected override async void PeerInactiveTimeoutTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        await ExecuteStopAsync();
        _finishTaskCompletionSource.TrySetException(_triggeringException!);
    }
}
