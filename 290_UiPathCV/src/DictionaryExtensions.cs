using System.Collections.Generic;

namespace UiPath.CV
{
    internal static class DictionaryExtensions
    {
        /// <summary>The value under the key, or the type's default where there is none.</summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return key != null && dictionary.TryGetValue(key, out var value) ? value : default;
        }
    }
}
