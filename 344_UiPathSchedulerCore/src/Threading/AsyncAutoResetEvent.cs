/*
 * An awaitable auto-reset event over a SemaphoreSlim capped at one: each Set lets at most one
 * waiter through, and that waiter consumes the release.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Threading
{
    public class AsyncAutoResetEvent : IDisposable
    {
        private readonly SemaphoreSlim _semaphore;
        private readonly object _syncRoot = new object();

        public AsyncAutoResetEvent(bool initialState = false)
        {
            _semaphore = new SemaphoreSlim(initialState ? 1 : 0, 1);
        }

        public Task WaitAsync(CancellationToken ct = default)
        {
            return _semaphore.WaitAsync(ct);
        }

        public Task<bool> WaitAsync(TimeSpan timeout, CancellationToken ct = default)
        {
            return _semaphore.WaitAsync(timeout, ct);
        }

        public void Set()
        {
            // Release on a full semaphore throws SemaphoreFullException, so the count is checked
            // outside and again inside the lock; two Set calls with no waiter leave the count at 1
            // and only one later wait passes.
            if (_semaphore.CurrentCount > 0)
            {
                return;
            }

            lock (_syncRoot)
            {
                if (_semaphore.CurrentCount == 0)
                {
                    _semaphore.Release();
                }
            }
        }

        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
