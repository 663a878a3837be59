/*
 * Wraps an async cleanup callback as an IAsyncDisposable that runs it at most once. Combine merges
 * several disposables into one that disposes each in turn and reports all failures together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels;

internal class AsyncDisposable : IAsyncDisposable
{
    public AsyncDisposable(Func<ValueTask> action)
    {
        _action = action;
    }

    public async ValueTask DisposeAsync()
    {
        // Swapping the callback out atomically means repeated or concurrent calls find null and
        // return without running it again.
        Func<ValueTask> action = System.Threading.Interlocked.Exchange(ref _action, null);

        if (action != null)
        {
            await action();
        }
    }

    public static readonly IAsyncDisposable Empty = new AsyncDisposable(() => ValueTask.CompletedTask);

    /// <summary>
    /// Nothing is disposed until the returned object is disposed. Items then go in array order, a
    /// failure does not stop the rest, and an empty array completes without error.
    /// </summary>
    public static AsyncDisposable Combine(params IAsyncDisposable[] asyncDisposables)
    {
        return new(
            async () =>
            {
                var exceptions = new List<Exception>();
                foreach (var asyncDisposable in asyncDisposables)
                {
                    try
                    {
                        await asyncDisposable.DisposeAsync();
                    }
                    catch (Exception e)
                    {
                        if (e is AggregateException aggregate)
                        {
                            exceptions.Add(aggregate.Flatten());
                        }
                        else
                        {
                            exceptions.Add(e);
                        }
                    }
                }

                if (exceptions.Count > 0)
                {
                    throw new AggregateException("Async disposal failed", exceptions);
                }
            });
    }

    private Func<ValueTask> _action;
}
