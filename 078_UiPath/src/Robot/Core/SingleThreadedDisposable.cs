using UiPath.Shared.Threading;

namespace UiPath.Robot.Core;

/// <summary>
/// A service whose work and disposal all run on one task scheduler, so its disposal can't race
/// with its own calls (see <see cref="SingleThreadedDisposableDiValidation"/>).
/// </summary>
public abstract class SingleThreadedDisposable : IAsyncDisposable
{
    protected readonly TaskScheduler _taskScheduler;
    private Task _disposed;

    protected SingleThreadedDisposable(TaskScheduler taskScheduler)
    {
        _taskScheduler = taskScheduler;
    }

    /// <summary>
    /// Runs DisposeAsyncCore once, on the scheduler; later calls wait for the same run.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        lock (this)
        {
            _disposed ??= _taskScheduler.Run(DisposeAsyncCore);
        }
        return new ValueTask(_disposed);
    }

    protected virtual Task DisposeAsyncCore() => Task.CompletedTask;
}
