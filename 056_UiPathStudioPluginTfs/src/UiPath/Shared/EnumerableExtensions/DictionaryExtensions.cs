using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.EnumerableExtensions
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// Removes every entry that matches; returns how many were removed.
        /// </summary>
        public static int RemoveAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            var keys = dictionary.Where(predicate).Select(pair => pair.Key).ToList();
            keys.ForEach(key => dictionary.Remove(key));
            return keys.Count;
        }
    }
}
