using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Utilities
{
    /// <summary>
    /// One lock per key: LockAsync waits until no other holder of the same key remains; disposing the
    /// returned reference releases it. A key's lock is dropped once nobody holds or waits for it.
    /// </summary>
    public sealed class ReentrancyKeyLocker
    {
        private readonly Dictionary<string, (SemaphoreSlim Semaphore, int Count)> _locks = new Dictionary<string, (SemaphoreSlim, int)>();

        public async Task<IDisposable> LockAsync(string key, CancellationToken cancellationToken = default)
        {
            SemaphoreSlim semaphore;
            lock (_locks)
            {
                semaphore = _locks.TryGetValue(key, out var entry) ? entry.Semaphore : new SemaphoreSlim(1, 1);
                _locks[key] = (semaphore, entry.Count + 1);
            }

            try
            {
                await semaphore.WaitAsync(cancellationToken);
            }
            catch
            {
                Release(key, false);
                throw;
            }

            return new LockReference(() => Release(key, true));
        }

        private void Release(string key, bool held)
        {
            lock (_locks)
            {
                var entry = _locks[key];
                if (entry.Count == 1)
                {
                    _locks.Remove(key);
                }
                else
                {
                    _locks[key] = (entry.Semaphore, entry.Count - 1);
                }

                if (held)
                {
                    entry.Semaphore.Release();
                }
            }
        }

        private sealed class LockReference : IDisposable
        {
            private Action _release;

            public LockReference(Action release) => _release = release;

            public void Dispose() => Interlocked.Exchange(ref _release, null)?.Invoke();
        }
    }
}
