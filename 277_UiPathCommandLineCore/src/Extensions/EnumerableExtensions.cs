/*
 * Small LINQ helpers: a null-or-empty check, and an async map that runs in fixed-size batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CommandLine.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True for a null sequence and for one without items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items is null || !items.Any();

        /// <summary>
        /// Splits the input by index into batches of numberOfObjectsInParallel. For example, 60
        /// items with the default of 25 give batches 0–24, 25–49 and 50–59. Each batch runs
        /// concurrently and is awaited before the next one starts. Results keep input order and
        /// drop nulls. Cancellation is checked only between batches and returns what was gathered
        /// so far. A batch size of zero makes the grouping divide by zero.
        /// </summary>
        public static async Task<IEnumerable<TOut>> SelectParallel<TIn, TOut>(this IEnumerable<TIn> inputList, Func<TIn, Task<TOut>> function, int numberOfObjectsInParallel = 25, CancellationToken token = default)
        {
            var outputList = new List<TOut>();

            var groups = inputList.Select((v, i) => new Tuple<int, TIn>(i, v))
                                  .GroupBy(v => v.Item1 / numberOfObjectsInParallel);

            foreach (var g in groups)
            {
                if (token.IsCancellationRequested) break;

                var resultsTask = Task.WhenAll(g.AsEnumerable().Select(async v => await function(v.Item2)));
                var results = await resultsTask;
                if (resultsTask.Exception != null)
                {
                    throw resultsTask.Exception;
                }

                outputList.AddRange(results.Where(vm => vm != null));
            }

            return outputList;
        }
    }
}
