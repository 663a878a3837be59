using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Extensions
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// Removes the entries that match; returns how many were removed.
        /// </summary>
        public static int RemoveAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            var matches = dictionary.Where(predicate).ToList();
            foreach (var match in matches)
            {
                dictionary.Remove(match.Key);
            }

            return matches.Count;
        }

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
