using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.EnumerableExtensions
{
    /// <summary>
    /// Runs an asynchronous action over items in parallel.
    /// </summary>
    public interface IEnumerableExtensions
    {
        Task ProcessInParallel<T>(IEnumerable<T> items, Func<T, Task> action, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// At most one item per processor at a time; the first failure is thrown once every started item ends.
    /// </summary>
    public class EnumerableExtensions : IEnumerableExtensions
    {
        public async Task ProcessInParallel<T>(IEnumerable<T> items, Func<T, Task> action, CancellationToken cancellationToken = default)
        {
            using (var throttle = new SemaphoreSlim(Environment.ProcessorCount))
            {
                var tasks = items.Select(async item =>
                {
                    await throttle.WaitAsync(cancellationToken).ConfigureAwait(false);
                    try
                    {
                        await action(item).ConfigureAwait(false);
                    }
                    finally
                    {
                        throttle.Release();
                    }
                }).ToList();
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }
    }
}
