/*
 * Provides a one-holder lock that works with await. A SemaphoreSlim of count one is taken
 * synchronously or asynchronously, with a timeout that throws TimeoutException, and each
 * acquisition returns a disposable handle that releases it.
 */
namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Helpers;

public sealed class AsyncLock: IDisposable
{
  private static readonly TimeSpan Infinite = new TimeSpan(int.MaxValue);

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
    if(!_semaphore.Wait(timeout))
    {
      throw new TimeoutException();
    }

    return new ReleaseLock(_semaphore);
  }

  public Task<IDisposable> Acquire()
  {
    return Acquire(Infinite);
  }

  public async Task<IDisposable> Acquire(TimeSpan timeout)
  {
    if(!await _semaphore.WaitAsync(timeout))
    {
      throw new TimeoutException();
    }

    return new ReleaseLock(_semaphore);
  }

  public void Dispose()
  {
    // Only the first Dispose call disposes the semaphore; later calls do nothing.
    if(Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
    {
      _semaphore?.Dispose();
    }
  }

  private struct ReleaseLock: IDisposable
  {
    private SemaphoreSlim? _semaphore;

    public ReleaseLock(SemaphoreSlim semaphore)
    {
      _semaphore = semaphore;
    }

    public void Dispose()
    {
      // Swapping the field to null makes a repeat Dispose of the same handle a no-op, so one
      // acquisition releases at most once.
      Interlocked.Exchange(ref _semaphore, null)?.Release();
    }
  }
}
