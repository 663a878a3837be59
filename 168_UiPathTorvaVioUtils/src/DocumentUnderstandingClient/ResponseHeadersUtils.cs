/*
 * Reads the first value of a named response header and strips an optional prefix and suffix from
 * it, returning an empty string when the header is absent.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    class ResponseHeadersUtils
    {
        public const string AppIdPrefix = "appId=";
        public const string CfRayOtpPostfix = "-OTP";

        public static string HandleHeadersProcessing(HttpResponseHeaders headers, string headerName, string trimPrefix, string trimPostfix)
        {
            // Header names are matched with exact, case-sensitive equality, so a differently cased
            // name is treated as absent.
            var headerValue = headers.FirstOrDefault(i => i.Key == headerName).Value?.FirstOrDefault() ?? string.Empty;
            if (trimPrefix != null && headerValue.StartsWith(trimPrefix, StringComparison.CurrentCulture))
            {
                // Example: "appId=abc" with prefix "appId=" becomes "abc".
                headerValue = headerValue.Remove(0, trimPrefix.Length);
            }

            // The suffix check tests for trimPostfix and cuts at its last occurrence; example:
            // with "-OTP", "abc123-OTP" gives "abc123".
            if (trimPostfix != null && headerValue.EndsWith(trimPostfix, StringComparison.CurrentCulture))
            {
                headerValue = headerValue.Substring(0, headerValue.LastIndexOf(trimPostfix, StringComparison.CurrentCulture));
            }

            return headerValue;
        }
    }
}
