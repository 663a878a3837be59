/*
 * Sequence helpers that treat a null collection as empty. The per-item actions run in order, and
 * the async one awaits each item before starting the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> collection)
        {
            return collection ?? Enumerable.Empty<T>();
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }

        public static void ExecForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            if (collection == null)
            {
                return;
            }

            foreach (T item in collection)
            {
                action(item);
            }
        }

        public static async Task ExecForEachAsync<T>(this IEnumerable<T> collection, Func<T, Task> action)
        {
            if (collection == null)
            {
                return;
            }

            foreach (T item in collection)
            {
                // Awaited one at a time, so items never run concurrently, and an exception skips
                // all remaining items.
                await action(item);
            }
        }


        /// <summary>
        /// This is lazy, so nothing runs until enumerated. Unlike the helpers above, a null items
        /// argument throws once enumeration starts.
        /// </summary>
        public static IEnumerable<TDestination> ToEnumerable<TSource, TDestination>(this IEnumerable<TSource> items, Func<TSource, TDestination> convertor)
        {
            foreach (var item in items)
            {
                yield return convertor(item);
            }
        }
    }
}
