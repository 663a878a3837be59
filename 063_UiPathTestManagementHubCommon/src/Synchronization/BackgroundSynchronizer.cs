namespace UiPath.TestManagementHub.Common.Synchronization;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Lets one background task at a time of this process run in a scope: WaitAsync takes the scope's
/// lock and the synchronizer it returns holds it until disposed; work handed to that synchronizer
/// runs under the lock already held. The locks are the process's, so every synchronizer that the
/// factory creates shares them.
/// </summary>
public sealed class BackgroundSynchronizer
{
    private static readonly ScopedSemaphoreSlim Semaphore = new();

    public async Task<ISynchronizer> WaitAsync(string synchronizationScope, int timeOutMs = -1, CancellationToken ct = default) =>
        new HeldLock(await Semaphore.LockAsync(synchronizationScope, timeOutMs, ct));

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
