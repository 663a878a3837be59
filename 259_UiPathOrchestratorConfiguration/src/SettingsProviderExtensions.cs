/*
 * Typed getters over ISettingsProvider that read only appSettings values through Get. A missing
 * value yields the supplied default. The Try-based getters also return the default for unparseable
 * text, while Get<T> throws on it.
 */
using System;
using System.Linq;

namespace UiPath.Orchestrator.Configuration
{
    public static class SettingsProviderExtensions
    {
        private static readonly char[] ArrayValueDelimiters = new char[] { ',' };

        public static string Get(this ISettingsProvider provider, string key, string defaultValue = null) =>
            provider.GetAppSettingsValue(key) ?? defaultValue;

        /// <summary>
        /// The value converted to T (invariant culture); a missing key returns defaultValue.
        /// </summary>
        public static T Get<T>(this ISettingsProvider provider, string key, T defaultValue = default(T))
        {
            var value = provider.Get(key);
            // Convert.ChangeType throws on text that cannot be converted, instead of falling back
            // to the default.
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool GetBool(this ISettingsProvider provider, string key, bool defaultValue = false)
            => bool.TryParse(provider.Get(key), out var parsed) ? parsed : defaultValue;

        public static int GetInt(this ISettingsProvider provider, string key, int defaultValue = 0) =>
            int.TryParse(provider.Get(key), out var parsed) ? parsed : defaultValue;

        public static double GetDouble(this ISettingsProvider provider, string key, double defaultValue = 0) =>
            double.TryParse(provider.Get(key), out var parsed) ? parsed : defaultValue;

        public static Uri GetUri(this ISettingsProvider provider, string key, Uri defaultValue = null) =>
            Uri.TryCreate(provider.Get(key), UriKind.RelativeOrAbsolute, out var parsed) ? parsed : defaultValue;

        public static string[] GetArray(this ISettingsProvider provider, string key, string[] defaultValue = null)
        {
            var value = provider.Get(key);

            if (string.IsNullOrEmpty(value))
                return defaultValue;

            // Entries are trimmed after splitting, so " a, ,b" gives "a", "" and "b", and a
            // whitespace-only entry survives as an empty string.
            return value.Split(ArrayValueDelimiters, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim())
                .ToArray();
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here and also accepts numeric text such as "42", even if
        /// no member has that value.
        /// </summary>
        public static T GetEnum<T>(this ISettingsProvider provider, string key, T defaultValue = default(T)) where T : struct => Enum.TryParse(provider.Get(key), out T parsed) ? parsed : defaultValue;
    }

}
