namespace UiPath.TestManagementHub.Common.Synchronization;

using System;
using System.Threading;
using System.Threading.Tasks;

public interface ISynchronizerFactory
{
    /// <summary>
    /// Calls that use the same scope string share one lock.
    /// </summary>
    public ISynchronizer GetSynchronizer(string synchronizationScope);

    /// <summary>
    /// A synchronizer that background tasks wait on and hold until they dispose it.
    /// </summary>
    public BackgroundSynchronizer CreateBackgroundSynchronizer() => new();

    /// <summary>
    /// Takes the lock named by the schema and the instance, waiting up to the timeout (the lock's
    /// own failure, such as <see cref="LockAcquireException"/>, is thrown when it can't be had), and
    /// holds it until the returned handle is disposed.
    /// </summary>
    public async Task<IAsyncDisposable> Create(SynchronizerSchema schema, TimeSpan timeout, string instance, CancellationToken ct = default)
    {
        var held = new TaskCompletionSource<IAsyncDisposable>(TaskCreationOptions.RunContinuationsAsynchronously);
        var release = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Task locking = null!;
        locking = GetSynchronizer($"{schema}_{instance}").LockAsync(_ =>
        {
            held.TrySetResult(new HeldLock(release, () => locking));
            return release.Task;
        }, (int)timeout.TotalMilliseconds, ct);
        _ = locking.ContinueWith(
            t => held.TrySetException(t.Exception?.InnerException ?? new LockAcquireException($"The lock {schema} {instance} was not taken.")),
            TaskScheduler.Default);
        return await held.Task.ConfigureAwait(false);
    }

    private sealed class HeldLock(TaskCompletionSource release, Func<Task> locking) : IAsyncDisposable
    {
        public async ValueTask DisposeAsync()
        {
            release.TrySetResult();
            await locking().ConfigureAwait(false);
        }
    }
}
