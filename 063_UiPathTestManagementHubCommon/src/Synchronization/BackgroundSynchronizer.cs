namespace UiPath.TestManagementHub.Common.Synchronization;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Lets one background task at a time of this process run in a scope: WaitAsync takes the scope's
/// lock and the synchronizer it returns holds it until disposed; work handed to that synchronizer
/// runs under the lock already held.
/// </summary>
public sealed class BackgroundSynchronizer
{
    private readonly ScopedSemaphoreSlim _semaphore = new();

    public async Task<ISynchronizer> WaitAsync(string synchronizationScope, int timeOutMs = -1, CancellationToken ct = default) =>
        new HeldLock(await _semaphore.LockAsync(synchronizationScope, timeOutMs, ct));

    private sealed class HeldLock(IDisposable release) : ISynchronizer
    {
        public Task LockAsync(Func<CancellationToken, Task> worker, int timeOutMs = 10000, CancellationToken ct = default) => worker(ct);

        public Task<TReturn> LockAsync<TReturn>(Func<CancellationToken, Task<TReturn>> worker, int timeOutMs = 10000, CancellationToken ct = default) => worker(ct);

        public ValueTask DisposeAsync()
        {
            release.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
