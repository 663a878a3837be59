/*
 * Shared names for the script-readable token cookie and the request header.
 */
namespace UiPath.IdentityServer.Web.Security.Antiforgery
{
    public static class Antiforgery
    {
        public static readonly string CookieName = "XSRF-TOKEN-IS";
        public static readonly string HeaderName = "X-XSRF-TOKEN";
    }
}
