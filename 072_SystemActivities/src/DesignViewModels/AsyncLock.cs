/*
 * A one-slot SemaphoreSlim serves as a mutual-exclusion lock that callers take either by blocking
 * or by awaiting. Each successful acquire returns a handle whose disposal frees the slot, and a
 * wait that outlasts its timeout throws TimeoutException instead of returning a handle.
 */
using System.Threading;
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels;

/// <summary>
/// Provides a Lock type primitive with async support.
/// </summary>
public sealed class AsyncLock : IDisposable
{
    private static readonly TimeSpan Infinite = Timeout.InfiniteTimeSpan;

    private readonly SemaphoreSlim _semaphore;
    private int _disposed;

    public AsyncLock()
    {
        _semaphore = new SemaphoreSlim(1, 1);
    }

    public IDisposable AcquireSync()
    {
        return AcquireSync(Infinite);
    }

    public IDisposable AcquireSync(TimeSpan timeout)
    {
        if (_semaphore.Wait(timeout))
        {
            return new ReleaseLock(_semaphore);
        }
        else
        {
            throw new TimeoutException();
        }
    }

    public Task<IDisposable> Acquire()
    {
        return Acquire(Infinite);
    }

    public async Task<IDisposable> Acquire(TimeSpan timeout)
    {
        if (await _semaphore.WaitAsync(timeout))
        {
            return new ReleaseLock(_semaphore);
        }
        else
        {
            throw new TimeoutException();
        }
    }

    public void Dispose()
    {
        // Swapping _disposed from 0 to 1 lets only the first Dispose call dispose the semaphore,
        // even when several threads race.
        if (Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
        {
            _semaphore?.Dispose();
        }
    }

    private struct ReleaseLock : IDisposable
    {
        private SemaphoreSlim _semaphore;

        public ReleaseLock(SemaphoreSlim semaphore)
        {
            _semaphore = semaphore;
        }

        public void Dispose()
        {
            // Nulling the field makes a handle release at most once; the struct is boxed when
            // returned as IDisposable, so repeat Dispose calls on that handle find null.
            Interlocked.Exchange(ref _semaphore, null!)?.Release();
        }
    }
}
