using System.Collections.Generic;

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
    }
}
