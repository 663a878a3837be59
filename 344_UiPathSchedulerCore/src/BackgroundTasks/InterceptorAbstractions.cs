using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Default interface methods make each hook optional, so implementers override only the ones they
/// need.
/// </summary>
internal interface IBackgroundTaskAcquisitionInterceptor
{
    /// <summary>
    /// Called after the background task was made available.
    /// </summary>
    Task OnTaskEnqueued(IBackgroundTaskInfo backgroundTaskInfo) => Task.CompletedTask;
}

internal interface IBackgroundTaskRecoveryInterceptor
{
    /// <summary>
    /// Called after the background task was repossessed after an acquisition timeout occurred. This task will
    /// never be retried.
    /// </summary>
    Task OnTaskAcquiredTimeout(IBackgroundTaskInfo backgroundTask) => Task.CompletedTask;

    /// <summary>
    /// Called after the background task was repossessed after a running timeout occurred.
    /// </summary>
    /// <param name="retried">True means a s background task retry was executed and a snapshot of the new background
    /// task is passed as the first parameter</param>
    Task OnTaskRunningTimeout(IBackgroundTaskInfo backgroundTask, bool retried) => Task.CompletedTask;
}

/// <summary>
/// Hooks around the lock and I/O steps; source names the calling method and args carries its
/// execution context.
/// </summary>
internal interface IConcurrencyInterceptor
{
    Task OnBeforeLockAsync(string source, object args = null) => Task.CompletedTask;

    Task OnAfterLockAsync(string source, object args = null) => Task.CompletedTask;

    Task OnBeforeIOAsync(string source, object args = null) => Task.CompletedTask;

    Task OnAfterIOAsync(string source, object args = null) => Task.CompletedTask;
}
