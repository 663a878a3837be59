/*
 * Builds a username from a query-string-formatted cookie value by joining two of its fields with
 * an underscore, and returns false instead of throwing when the cookie is blank or lacks either
 * field.
 */
using System.Linq;
using System.Web;

namespace UiPath.IdentityServer.Authentication.Sellezo
{
    internal static class CustomSsoCookieParser
    {
        private const string UserIdKey="user_id";
        private const string DepartmentFunctionKey="kenmu_joretsu";

        public static bool TryGetUsername(string cookie, out string username)
        {
            username = null;
            if (string.IsNullOrWhiteSpace(cookie))
            {
                return false;
            }
            var values = HttpUtility.ParseQueryString(cookie);
            if(!values.AllKeys.Contains(UserIdKey) || !values.AllKeys.Contains(DepartmentFunctionKey))
            {
                return false;
            }

            // Example: "user_id=abc&kenmu_joretsu=01" yields "abc_01".
            username = $"{values[UserIdKey]}_{values[DepartmentFunctionKey]}";
            return true;
        }
    }
}
