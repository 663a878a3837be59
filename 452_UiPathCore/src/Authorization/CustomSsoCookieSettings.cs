/*
 * Extends AuthSettings with a single extra value: the name of a cookie.
 */
namespace UiPath.Core.Authorization
{
    public class CustomSsoCookieSettings : AuthSettings
    {
        public string CookieName { get; set; }
    }
}
