/*
 * Provides an awaitable auto-reset signal on a SemaphoreSlim capped at one. Set raises the count
 * from 0 to 1, and each successful wait lowers it back to 0, so one waiter is released per signal
 * and repeated Sets before a wait collapse into one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core
{
    /// <summary>
    /// Async awaitable auto-reset event
    /// </summary>
    public class AsyncAutoResetEvent : IDisposable
    {
        private readonly SemaphoreSlim _semaphore;
        private readonly object _syncRoot = new object();

        public AsyncAutoResetEvent(bool initialState = false)
        {
            _semaphore = new SemaphoreSlim(initialState ? 1 : 0, 1);
        }

        /// <summary> WaitOne </summary>
        /// <returns>Task awaiter</returns>
        public Task WaitAsync(CancellationToken ct = default)
        {
            return _semaphore.WaitAsync(ct);
        }

        public Task<bool> WaitAsync(TimeSpan timeout, CancellationToken ct = default)
        {
            return _semaphore.WaitAsync(timeout, ct);
        }

        /// <summary>
        /// SetEvent
        /// </summary>
        public void Set()
        {
            if (_semaphore.CurrentCount > 0)
                return;

            // The lock keeps two racing callers from both releasing, since a Release past the
            // maximum of one throws.
            lock (_syncRoot)
            {
                if (_semaphore.CurrentCount == 0)
                    _semaphore.Release();
            }
        }

        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
