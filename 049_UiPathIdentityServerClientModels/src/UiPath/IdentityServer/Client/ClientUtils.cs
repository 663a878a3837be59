using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Helpers the API accessors use to build requests.
    /// </summary>
    public static class ClientUtils
    {
        /// <summary>
        /// Dates in ISO 8601 round-trip form, collections comma-joined, the rest as invariant text.
        /// </summary>
        public static string ParameterToString(object obj)
        {
            switch (obj)
            {
                case null:
                    return string.Empty;
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                case bool boolean:
                    return boolean ? "true" : "false";
                case string text:
                    return text;
                case IEnumerable collection:
                    return string.Join(",", collection.Cast<object>().Select(ParameterToString));
                default:
                    return Convert.ToString(obj, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// "multi" gives one entry per item of a collection; any other format one joined entry.
        /// </summary>
        public static Multimap<string, string> ParameterToMultiMap(string collectionFormat, string name, object value)
        {
            var parameters = new Multimap<string, string>();

            if (collectionFormat == "multi" && value is IEnumerable collection && !(value is string))
            {
                foreach (var item in collection)
                    parameters.Add(name, ParameterToString(item));
            }
            else
            {
                parameters.Add(name, ParameterToString(value));
            }

            return parameters;
        }

        /// <summary>
        /// JSON when it is offered, else the first type; null when none is listed.
        /// </summary>
        public static string SelectHeaderContentType(string[] contentTypes)
        {
            if (contentTypes.Length == 0) return null;

            return contentTypes.FirstOrDefault(IsJsonMime) ?? contentTypes[0];
        }

        /// <summary>
        /// JSON alone when it is offered, else all listed types; null when none is listed.
        /// </summary>
        public static string SelectHeaderAccept(string[] accepts)
        {
            if (accepts.Length == 0) return null;

            if (accepts.Contains("application/json", StringComparer.OrdinalIgnoreCase)) return "application/json";

            return string.Join(",", accepts);
        }

        public static bool IsJsonMime(string mime)
        {
            return !string.IsNullOrEmpty(mime)
                && (mime.StartsWith("application/json", StringComparison.OrdinalIgnoreCase)
                    || mime.EndsWith("+json", StringComparison.OrdinalIgnoreCase));
        }
    }
}
