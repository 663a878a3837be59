/*
 * Small stateless helpers: string presence checks, scope-string parsing, a time-limit check,
 * copying a name-value collection into a dictionary with chosen names redacted, and JSON-to-UTF-8
 * byte round trips. It also holds a search that returns the first match, a union driven by
 * caller-supplied equality delegates, and a client query that eager-loads its collections. The
 * helpers are independent; scope parsing builds on the missing-string check, and the delegate
 * union wraps its two delegates in the nested comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using UiPath.IdentityServer.Application.Settings;
using Setting = UiPath.IdentityServer.Infrastructure.Data.Entities.Setting;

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
        /// The limit is strict: created at T with 30 seconds gives false when now is T+30s and true
        /// from any later instant; creationTime and now must share the same clock kind for the
        /// comparison to mean anything.
        /// </summary>
        public static bool HasExceeded(this DateTime creationTime, int seconds, DateTime now)
        {
            return now > creationTime.AddSeconds(seconds);
        }

        public static string ToSpaceSeparatedString(this IEnumerable<string> objs)
        {
            return string.Join(" ", objs.ToArray());
        }

        /// <summary>
        /// Returns null rather than an empty list for null, empty or all-blank input, so callers
        /// must test for null; otherwise the result is de-duplicated and sorted, e.g. " openid
        /// profile openid api " becomes api, openid, profile.
        /// </summary>
        public static List<string> ParseScopesString(this string scopes)
        {
            if (scopes.IsMissing()) return null;

            scopes = scopes.Trim();
            // RemoveEmptyEntries drops the gaps left by repeated spaces; only the space character
            // splits, so a tab inside the string stays part of a scope.
            var parsedScopes = scopes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            if (parsedScopes.Any())
            {
                parsedScopes.Sort();
                return parsedScopes;
            }

            return null;
        }

        /// <summary>
        /// Always returns a new dictionary, empty when the collection is null or empty; matching
        /// against nameFilter ignores case, so passing "password" also redacts a "Password" key,
        /// and calling with no filter names redacts nothing.
        /// </summary>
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
                // Keys whose value is null are left out of the result rather than stored with a
                // null value.
                if (value == null) continue;
                if (nameFilter.Contains((string)key, StringComparer.OrdinalIgnoreCase))
                {
                    value = "***REDACTED***";
                }
                dictionary.Add((string)key, value);
            }
            return dictionary;
        }

        /// <summary>
        /// Only the all-whitespace case changes: "  " becomes null, while " a " is returned as is,
        /// untrimmed.
        /// </summary>
        public static string NullIfWhiteSpace(this string obj)
        {
            return string.IsNullOrWhiteSpace(obj) ? null : obj;
        }

        /// <summary>
        /// Names of clients and resources are stored in lower case, whatever the culture.
        /// </summary>
        public static string ToLowerNameInvariant(this string name)
        {
            // A null name stays null instead of throwing.
            return name?.ToLowerInvariant();
        }

        public static bool IsCloud(this IHostEnvironment hostEnvironment)
        {
            // IsEnvironment compares the environment name ignoring case, so "cloud" also matches.
            return hostEnvironment.IsEnvironment("Cloud");
        }

        public static bool IsSensitiveSetting(this Setting setting)
        {
            return SettingsCollections.SensitiveSettings.Contains(setting.Key);
        }

        public static bool HasValue(this Setting setting)
        {
            return !string.IsNullOrEmpty(setting.Value);
        }

        /// <summary>
        /// Cache entries hold the JSON of the value in UTF-8.
        /// </summary>
        public static byte[] SerializeToByteArray<T>(this T obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }

        /// <summary>
        /// The inverse of SerializeToByteArray: the bytes are read back as UTF-8 JSON and bound to
        /// T by Newtonsoft.
        /// </summary>
        public static T Deserialize<T>(this byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// Tells whether an item matches and hands out the first one that does.
        /// </summary>
        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate, out T match)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    match = item;
                    return true;
                }
            }

            match = default;
            return false;
        }

        /// <summary>
        /// Enumerable.Union yields the distinct items of first and then of second in order;
        /// getHashCode must return the same value for any two items that equals calls equal, or
        /// such duplicates fall in different buckets and both survive.
        /// </summary>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equals, Func<T, int> getHashCode)
        {
            return first.Union(second, new DelegateEqualityComparer<T>(equals, getHashCode));
        }

        /// <summary>
        /// Clients with all their collections, so that updates and copies see every value.
        /// </summary>
        public static IQueryable<Client> GetQueryableWithPropertiesEagerLoaded(this IQueryable<Client> clients)
        {
            // Builds the query only; nothing runs until it is enumerated, and each of the nine
            // Include calls makes that query fill one client collection, which is otherwise left
            // unfilled.
            return clients
                .Include(c => c.AllowedGrantTypes)
                .Include(c => c.RedirectUris)
                .Include(c => c.PostLogoutRedirectUris)
                .Include(c => c.AllowedScopes)
                .Include(c => c.ClientSecrets)
                .Include(c => c.Claims)
                .Include(c => c.IdentityProviderRestrictions)
                .Include(c => c.AllowedCorsOrigins)
                .Include(c => c.Properties);
        }

        /// <summary>
        /// Adapts the two delegates to IEqualityComparer so the LINQ set operators can use them.
        /// </summary>
        private sealed class DelegateEqualityComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, T, bool> _equals;
            private readonly Func<T, int> _getHashCode;

            public DelegateEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
            {
                _equals = equals;
                _getHashCode = getHashCode;
            }

            public bool Equals(T x, T y) => _equals(x, y);

            public int GetHashCode(T obj) => _getHashCode(obj);
        }
    }
}
