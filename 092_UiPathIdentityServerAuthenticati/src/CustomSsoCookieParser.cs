/*
 * Builds a username from a cookie value written as a query string. The value must have both a
 * user_id and a kenmu_joretsu entry, and the two values are joined with an underscore.
 */
using System.Linq;
using System.Web;

namespace UiPath.IdentityServer.Authentication.Obvatro
{
    /// <summary>
    /// Handles parsing the custom SSO cookie.
    /// </summary>
    internal static class CustomSsoCookieParser
    {
        private const string UserIdKey = "user_id";
        private const string DepartmentFunctionKey = "kenmu_joretsu";

        /// <summary>
        /// Tries to parse the username from the cookie.
        /// </summary>
        /// <param name="cookie">The cookie string to parse.</param>
        /// <param name="username">The parsed username.</param>
        /// <returns>True if the username was successfully parsed</returns>
        public static bool TryGetUsername(string cookie, out string username)
        {
            username = null;

            if (string.IsNullOrWhiteSpace(cookie))
            {
                return false;
            }

            var parsedCookie = HttpUtility.ParseQueryString(cookie);

            // Only the presence of each key is checked, so a key with an empty value still passes:
            // "user_id=&kenmu_joretsu=7" yields "_7".
            if (!parsedCookie.AllKeys.Contains(UserIdKey) || !parsedCookie.AllKeys.Contains(DepartmentFunctionKey))
            {
                return false;
            }

            // For "user_id=abc&kenmu_joretsu=42" the result is "abc_42". If a key is repeated, the
            // collection returns its values joined by commas.
            username = $"{parsedCookie[UserIdKey]}_{parsedCookie[DepartmentFunctionKey]}";

            return true;
        }
    }
}
