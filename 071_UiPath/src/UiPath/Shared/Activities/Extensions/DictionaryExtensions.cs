using System.Collections.Generic;

namespace UiPath.Shared.Activities.Extensions
{
    internal static class DictionaryExtensions
    {
        /// <summary>The value of the key, or the value type's default when the key is missing.</summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return key != null && dictionary.TryGetValue(key, out var value) ? value : default;
        }
    }
}
