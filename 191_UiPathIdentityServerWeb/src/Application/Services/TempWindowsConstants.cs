/*
 * Two shared string constants, one naming an authentication cookie scheme and one a query string
 * key.
 */
namespace UiPath.IdentityServer.Web.Application.Services
{
    public static class TempWindowsConstants
    {
        public const string WindowsAuthTempCookieScheme = "windowsTempLogin";
        public const string ForceWindowsLoginQueryString = "force_windows";
    }
}
