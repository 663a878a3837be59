/*
 * Gives mutual exclusion per scope string within one process. A static dictionary, shared by all
 * instances, maps each scope to a one-slot SemaphoreSlim and a count of callers that hold or are
 * waiting for it. LockAsync raises the count (or creates the entry), waits, and returns a
 * disposable whose Dispose lowers the count and releases the slot. When the count reaches zero,
 * the entry is removed and the semaphore is disposed, so idle scopes do not pile up.
 */
namespace UiPath.TestManagementHub.Common.Synchronization;

public sealed class ScopedSemaphoreSlim
{
    private sealed class SemaphoreSlimCounter
    {
        public SemaphoreSlimCounter(SemaphoreSlim semaphore)
        {
            Locks = 1;
            Semaphore = semaphore;
        }

        /// <summary>
        /// Counts callers that have registered for this scope and not yet counted down; the caller
        /// that creates the entry starts it at 1.
        /// </summary>
        public int Locks { get; set; }
        public SemaphoreSlim Semaphore { get; }
    }

    private sealed class ScopeReleaseAction : IDisposable
    {
        public string SynchronizationScope { get; init; }

        public static void CountDown(string synchronizationScope, bool releaseSemaphore)
        {
            // All count changes, and every removal from or addition to the dictionary, happen
            // under SyncRoot. This keeps a decrement from racing a concurrent
            // GetOrCreateSemaphoreSlimCounter for the same scope.
            lock (SyncRoot)
            {
                if (!SemaphoreSlims.TryGetValue(synchronizationScope, out var counter))
                    return;
                counter.Locks--;
                if (counter.Locks == 0)
                {
                    // Removing the entry at zero makes the next caller build a fresh semaphore
                    // instead of picking up one that is about to be disposed.
                    SemaphoreSlims.Remove(synchronizationScope);
                }

                // A timed-out wait never took the slot, so it only gives back its count and must
                // not call Release.
                if (!releaseSemaphore)
                {
                    return;
                }
                
                counter.Semaphore.Release();
                if (counter.Locks == 0)
                {
                    counter.Semaphore.Dispose();
                }
            }
        }

        public void Dispose() => CountDown(SynchronizationScope, true);
    }

    private static readonly Dictionary<string, SemaphoreSlimCounter> SemaphoreSlims = new();
    private static readonly object SyncRoot = new();

    /// <summary>
    /// A timeOutMs of -1, the default, waits without limit. A cancelled token makes WaitAsync
    /// throw, and that path skips the count-down below.
    /// </summary>
    public async Task<IDisposable> LockAsync(
        string synchronizationScope,
        int timeOutMs = -1,
        CancellationToken cancellationToken = default)
    {
        var locked = await GetOrCreateSemaphoreSlimCounter(synchronizationScope)
            .WaitAsync(timeOutMs, cancellationToken)
            .ConfigureAwait(false);
        if (!locked)
        {
            // Gives back the count taken in GetOrCreateSemaphoreSlimCounter before throwing;
            // without this the entry could never drop to zero.
            ScopeReleaseAction.CountDown(synchronizationScope, false);
            throw new LockAcquireException(
                $"Unable to perform lock within timeout {timeOutMs} ms. Too many concurrent processes are attempting to access {synchronizationScope}.");
        }
        
        return new ScopeReleaseAction {SynchronizationScope = synchronizationScope};
    }

    private SemaphoreSlim GetOrCreateSemaphoreSlimCounter(string synchronizationScope)
    {
        SemaphoreSlimCounter semaphoreSlimCounter;
        lock (SyncRoot)
        {
            if (SemaphoreSlims.TryGetValue(synchronizationScope, out semaphoreSlimCounter))
            {
                semaphoreSlimCounter.Locks++;
            }
            else
            {
                semaphoreSlimCounter = new SemaphoreSlimCounter(new SemaphoreSlim(1, 1));
                SemaphoreSlims[synchronizationScope] = semaphoreSlimCounter;
            }
        }

        return semaphoreSlimCounter.Semaphore;
    }
}
