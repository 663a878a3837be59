/*
 * Extracts a username from a cookie written as a URL query string by joining the values of two
 * required keys.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Security.CustomCookie.Authentication
{
    internal static class CustomSsoCookieParser
    {
        private const string UserIdKey = "user_id";
        private const string DepartmentFunctionKey = "kenmu_joretsu";

        public static bool TryGetUsername(string cookie, out string username)
        {
            username = null;

            if (string.IsNullOrWhiteSpace(cookie))
            {
                return false;
            }

            NameValueCollection parsedQuery = HttpUtility.ParseQueryString(cookie);

            // Both keys must be present or parsing fails; for example, user_id=abc&kenmu_joretsu=7
            // gives abc_7. Empty values still pass, so user_id=&kenmu_joretsu=7 gives _7.
            if (!parsedQuery.AllKeys.Contains(UserIdKey) || !parsedQuery.AllKeys.Contains(DepartmentFunctionKey))
            {
                return false;
            }

            username = parsedQuery[UserIdKey] + "_" + parsedQuery[DepartmentFunctionKey];

            return true;
        }
    }
}
