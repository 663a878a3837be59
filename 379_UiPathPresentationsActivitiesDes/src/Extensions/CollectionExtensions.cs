namespace System.Collections.Generic
{
    /// <summary>
    /// The dictionary look-up with a default that the designers call; .NET Framework 4.8 has none.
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
    }
}
