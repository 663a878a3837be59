/*
 * Runs a worker while holding an exclusive, named SQL Server application lock for one scope. This
 * serializes work for that scope across processes that share the database. Each overload waits on
 * a SqlServerSemaphoreSlim and runs the worker with the same token. It then disposes the returned
 * release action in a finally block, so the release runs even when the worker throws.
 */
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.Common.Synchronization;

public class MultiNodeLocker : ISynchronizer
{
    private readonly SqlServerSemaphoreSlim _semaphore;

    public MultiNodeLocker(IUnitOfWorkProvider uowProvider, string synchronizationScope)
    {
        _semaphore = new SqlServerSemaphoreSlim(uowProvider, synchronizationScope);
    }

    public virtual async Task LockAsync(Func<CancellationToken, Task> worker, int timeOutMs = 10000,
        CancellationToken ct = default)
    {
        // A failed wait throws LockAcquireException before the try block is entered, so no release
        // is attempted for a lock that was never taken.
        var releaseOnDispose = await _semaphore.WaitAsync(timeOutMs, ct).ConfigureAwait(false);
        try
        {
            await worker(ct).ConfigureAwait(false);
        }
        finally
        {
            if (releaseOnDispose != null) await releaseOnDispose.DisposeAsync();
        }
    }

    public virtual async Task<TReturn> LockAsync<TReturn>(Func<CancellationToken, Task<TReturn>> worker,
        int timeOutMs = 10000, CancellationToken ct = default)
    {
        var releaseOnDispose = await _semaphore.WaitAsync(timeOutMs, ct).ConfigureAwait(false);
        try
        {
            return await worker(ct).ConfigureAwait(false);
        }
        finally
        {
            if (releaseOnDispose != null) await releaseOnDispose.DisposeAsync();
        }
    }
}
