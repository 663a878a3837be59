/*
 * Runs an async initializer once and caches its non-null result. A one-slot semaphore serializes
 * initialization, and the second null check stops waiting callers from running the initializer
 * again after a value is stored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.Ledger;

public class AsyncRetryableLazy<T> : IDisposable
{
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    private readonly Func<CancellationToken, Task<T>> _initializer;
    private T _value;

    public AsyncRetryableLazy(Func<CancellationToken, Task<T>> initializer) => _initializer = initializer;


    public async Task<T> GetValueAsync(CancellationToken ct = default)
    {
        if (_value != null)
        {
            return _value;
        }

        await _semaphore.WaitAsync(ct);
        try
        {
            if (_value != null)
            {
                return _value;
            }

            // If the initializer throws or returns null, _value stays null and the finally block
            // still releases the semaphore, so the next call retries.
            _value = await _initializer(ct);
            return _value;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _semaphore?.Dispose();
        }
    }
}
