using System.Collections.Generic;

namespace UiPath.TorvaVio.Utils.Collections
{
    /// <summary>
    /// Compares dictionaries entry by entry.
    /// </summary>
    internal static class DictionaryComparer
    {
        /// <summary>
        /// Check if 2 dictionaries are equal with values by default comparer.
        /// </summary>
        /// <typeparam name="K">Keys type.</typeparam>
        /// <typeparam name="V">Values type.</typeparam>
        /// <param name="first">First dictionary.</param>
        /// <param name="second">Second dictionary.</param>
        /// <returns>True, if both dictionaries are equal, False if not.</returns>
        public static bool AreEqual<K, V>(Dictionary<K, V> first, Dictionary<K, V> second)
        {
            // Same instance, or both null, is equal.
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            // Exactly one null is unequal; once past the null checks both are non-null, so Count
            // is safe to read.
            if (((first == null) && (second != null))
                || ((first != null) && (second == null))
                || (first.Count != second.Count))
            {
                return false;
            }

            foreach (var pair in first)
            {
                // Key lookup uses the second dictionary's comparer; values use the default
                // equality for V.
                if (!second.TryGetValue(pair.Key, out V value) || !EqualityComparer<V>.Default.Equals(pair.Value, value))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
