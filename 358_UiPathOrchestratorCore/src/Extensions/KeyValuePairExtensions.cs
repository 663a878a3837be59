using System.Collections.Generic;
using System.Linq;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// Lets a KeyValuePair be split directly, as in foreach (var (key, value) in dictionary).
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> kvp, out TKey key, out TValue value)
        {
            key = kvp.Key;
            value = kvp.Value;
        }

        /// <summary>
        /// Lets a group of a lookup be split the same way, as in foreach (var (key, items) in lookup).
        /// </summary>
        public static void Deconstruct<TKey, TElement>(this IGrouping<TKey, TElement> grouping, out TKey key, out IEnumerable<TElement> elements)
        {
            key = grouping.Key;
            elements = grouping;
        }
    }
}
