using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True for a null or empty sequence.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        /// <summary>
        /// True when the value equals one of the given values.
        /// </summary>
        public static bool In<T>(this T value, params T[] values) => values.Contains(value);

        /// <summary>
        /// Splits the sequence into consecutive batches of at most batchSize items, in order.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> source, int batchSize)
        {
            if (batchSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(batchSize));
            }

            return source.Chunk(batchSize);
        }

        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();
    }
}
