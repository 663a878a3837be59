using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace UiPath.IdentityServer.Application.ExtensionMethods
{
    public static class ExtensionMethods
    {
        public static bool IsMissing(this string obj)
        {
            return string.IsNullOrEmpty(obj);
        }

        public static bool IsPresent(this string obj)
        {
            return !string.IsNullOrEmpty(obj);
        }

        /// <summary>
        /// Strictly greater: at exactly creationTime plus seconds the time has not yet been
        /// exceeded.
        /// </summary>
        public static bool HasExceeded(this DateTime creationTime, int seconds, DateTime now)
        {
            return now > creationTime.AddSeconds(seconds);
        }

        public static string ToSpaceSeparatedString(this IEnumerable<string> objs)
        {
            return string.Join(" ", objs.ToArray());
        }

        public static List<string> ParseScopesString(this string scopes)
        {
            // Null, empty or whitespace-only input all give null rather than an empty list.
            if (scopes.IsMissing()) return null;

            scopes = scopes.Trim();
            // Runs of spaces give no empty entries and duplicates are dropped, so "b a  b" becomes
            // [a, b] after the sort.
            var parsedScopes = scopes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            if (parsedScopes.Any())
            {
                parsedScopes.Sort();
                return parsedScopes;
            }

            return null;
        }

        public static Dictionary<string, string> ToScrubbedDictionary(this NameValueCollection collection, params string[] nameFilter)
        {
            var dictionary = new Dictionary<string, string>();
            if (collection == null || collection.Count == 0)
            {
                return dictionary;
            }
            foreach (var key in collection)
            {
                var value = collection.Get((string)key);
                // Keys whose value is null are left out of the result entirely.
                if (value == null) continue;
                // Filter names match case-insensitively, so "Password" also redacts "password".
                if (nameFilter.Contains((string)key, StringComparer.OrdinalIgnoreCase))
                {
                    value = "***REDACTED***";
                }
                dictionary.Add((string)key, value);
            }
            return dictionary;
        }

    }
}
