/*
 * Lets only one worker run at a time on each instance, using a SemaphoreSlim with a count of one.
 * Other callers wait up to timeOutMs; on timeout a LockAcquireException is thrown and the worker
 * never runs. The methods are virtual, and the semaphore is protected so subclasses can use it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Synchronization;

namespace UiPath.TestManagementHub.Common;

public class SemaphoreSlimLocker : ISynchronizer
{
    protected readonly SemaphoreSlim _Semaphore = new(1, 1);

    public virtual async Task LockAsync(Func<CancellationToken, Task> worker, int timeOutMs = 10000, CancellationToken ct = default)
    {
        // WaitAsync returns false on timeout and throws if ct is cancelled while waiting; in both
        // cases no Release happens, because the slot was never taken.
        var locked = await _Semaphore.WaitAsync(timeOutMs, ct);
        if (!locked)
        {
            throw new LockAcquireException($"Unable to perform lock within timeout of {timeOutMs} ms.");
        }
        try
        {
            await worker(ct).ConfigureAwait(false);
        }
        finally
        {
            // Releasing in finally keeps the count at one even when the worker throws.
            _Semaphore.Release();
        }
    }

    public virtual async Task<TReturn> LockAsync<TReturn>(Func<CancellationToken, Task<TReturn>> worker, int timeOutMs = 10000, CancellationToken ct = default)
    {
        var locked = await _Semaphore.WaitAsync(timeOutMs, ct);
        if (!locked)
        {
            throw new LockAcquireException($"Unable to perform lock within timeout of {timeOutMs} ms.");
        }
        TReturn ret;
        try
        {
            ret = await worker(ct).ConfigureAwait(false);
        }
        finally
        {
            _Semaphore.Release();
        }
        return ret;
    }
}
