using System;
using System.Collections.Generic;

namespace UiPath.Common.Helpers
{
    public static class MsiHelper
    {
        /// <summary>
        /// Splits "key=value;key=value" into its pairs; a value may hold further '=' signs.
        /// </summary>
        /// <exception cref="ArgumentException">if a pair has no '=' or no key</exception>
        public static Dictionary<string, string> GetDictionaryFromKeyValueString(string semicolonSeparatedPairs)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var pair in semicolonSeparatedPairs.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separatorIndex = pair.IndexOf('=');
                if (separatorIndex <= 0)
                {
                    throw new ArgumentException($"'{pair}' is not in the form key=value.", nameof(semicolonSeparatedPairs));
                }

                dictionary[pair.Substring(0, separatorIndex)] = pair.Substring(separatorIndex + 1);
            }

            return dictionary;
        }
    }
}
