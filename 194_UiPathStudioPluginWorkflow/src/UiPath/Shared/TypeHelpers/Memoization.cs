using System;
using System.Collections.Concurrent;

namespace UiPath.Shared.TypeHelpers
{
    /// <summary>
    /// Wraps a function in a cache by argument: each key is computed once and its result,
    /// null included, is kept and handed back on later calls (the activity icon lookups).
    /// </summary>
    internal static class Memoization
    {
        public static Func<TKey, TValue> Memoize<TKey, TValue>(Func<TKey, TValue> function)
        {
            var cache = new ConcurrentDictionary<TKey, TValue>();
            return key => cache.GetOrAdd(key, function);
        }
    }
}
