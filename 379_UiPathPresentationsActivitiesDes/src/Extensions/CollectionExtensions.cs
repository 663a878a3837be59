namespace System.Collections.Generic
{
    /// <summary>
    /// The dictionary look-ups (with a default) and the empty check that the designers call; .NET Framework 4.8 has
    /// none.
    /// </summary>
    internal static class CollectionExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>The value under the key; the type's default where there is none.</summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? value : default;

        /// <summary>True for null and for a sequence without elements.</summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !System.Linq.Enumerable.Any(source);
    }
}
