/*
 * Turns a null sequence into an empty one, so callers can enumerate or query it without a null
 * check.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> collection)
        {
            return collection ?? Enumerable.Empty<T>();
        }
    }
}
