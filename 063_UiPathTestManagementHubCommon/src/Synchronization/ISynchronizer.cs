namespace UiPath.TestManagementHub.Common.Synchronization;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Disposing a synchronizer releases what it holds; one that only locks around a worker holds
/// nothing between calls.
/// </summary>
public interface ISynchronizer : IAsyncDisposable
{
    ValueTask IAsyncDisposable.DisposeAsync() => ValueTask.CompletedTask;

    /// <summary>
    /// The default timeout is 10000 ms; the worker gets its own token so it can stop when the lock
    /// is released or cancelled.
    /// </summary>
    Task LockAsync(Func<CancellationToken, Task> worker, int timeOutMs = 10000, CancellationToken ct = default);
    Task<TReturn> LockAsync<TReturn>(Func<CancellationToken, Task<TReturn>> worker, int timeOutMs = 10000, CancellationToken ct = default);

    /// <summary>
    /// Takes the lock without waiting: null when another holder has it, else a handle that holds
    /// it until its disposal has released it.
    /// </summary>
    async Task<IAsyncDisposable?> TryGetLock(CancellationToken ct = default)
    {
        var held = new TaskCompletionSource<IAsyncDisposable?>(TaskCreationOptions.RunContinuationsAsynchronously);
        var release = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Task locking = null!;
        locking = LockAsync(_ =>
        {
            held.TrySetResult(new ReleaseOnDispose(release, () => locking));
            return release.Task;
        }, timeOutMs: 0, ct);
        _ = locking.ContinueWith(_ => held.TrySetResult(null), TaskScheduler.Default);
        return await held.Task.ConfigureAwait(false);
    }

    private sealed class ReleaseOnDispose(TaskCompletionSource release, Func<Task> locking) : IAsyncDisposable
    {
        public async ValueTask DisposeAsync()
        {
            release.TrySetResult();
            await locking().ConfigureAwait(false);
        }
    }
}
