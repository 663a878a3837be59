using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities
{
    /// <summary>
    /// Runs an asynchronous body over items, a few at a time (as many as the machine has processors),
    /// as .NET's Parallel.ForEachAsync does (which .NET Framework lacks): the first failure cancels the
    /// items not started yet, and is thrown once the running ones end.
    /// </summary>
    internal static class ParallelAsync
    {
        public static async Task ForEachAsync<T>(IEnumerable<T> source, Func<T, CancellationToken, Task> body)
        {
            using (var cancellation = new CancellationTokenSource())
            using (var enumerator = source.GetEnumerator())
            {
                bool TryNext(out T item)
                {
                    lock (enumerator)
                    {
                        if (!cancellation.IsCancellationRequested && enumerator.MoveNext())
                        {
                            item = enumerator.Current;
                            return true;
                        }
                    }

                    item = default;
                    return false;
                }

                async Task Worker()
                {
                    await Task.Yield();
                    while (TryNext(out var item))
                    {
                        try
                        {
                            await body(item, cancellation.Token).ConfigureAwait(false);
                        }
                        catch
                        {
                            cancellation.Cancel();
                            throw;
                        }
                    }
                }

                await Task.WhenAll(Enumerable.Range(0, Environment.ProcessorCount).Select(_ => Worker())).ConfigureAwait(false);
            }
        }
    }
}
