/*
 * Runs a worker while holding a ScopedSemaphoreSlim lock on a scope name fixed at construction.
 * The lock handle is released by disposing it when the using block exits, even if the worker
 * throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Synchronization;

namespace UiPath.TestManagementHub.Common;

public sealed class ScopedSemaphoreSlimLocker : ISynchronizer
{
    private readonly string _synchronizationScope;
    private readonly ScopedSemaphoreSlim _semaphore;

    public ScopedSemaphoreSlimLocker(string synchronizationScope)
    {
        _synchronizationScope = synchronizationScope;
        // The semaphore and the scope name are chosen once, so every call on this instance locks
        // the same scope.
        _semaphore = new ScopedSemaphoreSlim();
    }

    public async Task LockAsync(Func<CancellationToken, Task> worker, int timeOutMs = 10000, CancellationToken ct = default)
    {
        // The timeout and the token go to the lock call, and the same token is passed on to the
        // worker.
        using (await _semaphore.LockAsync(_synchronizationScope, timeOutMs, ct).ConfigureAwait(false))
        {
            await worker(ct).ConfigureAwait(false);
        }
    }

    public async Task<TReturn> LockAsync<TReturn>(Func<CancellationToken, Task<TReturn>> worker, int timeOutMs = 10000, CancellationToken ct = default)
    {
        using (await _semaphore.LockAsync(_synchronizationScope, timeOutMs, ct).ConfigureAwait(false))
        {
            return await worker(ct).ConfigureAwait(false);
        }
    }
}
