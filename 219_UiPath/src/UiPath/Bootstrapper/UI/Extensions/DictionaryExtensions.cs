/*
 * Looks up a key and returns an empty string, instead of throwing, when the key is absent.
 */
using System.Collections.Generic;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public static class DictionaryExtensions
    {
        public static string TryGetStringValue(this Dictionary<string, string> dictionary, string key) 
            => !dictionary.ContainsKey(key)
                ? string.Empty
                : dictionary[key];
    }
}
