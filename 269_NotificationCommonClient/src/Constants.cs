/*
 * Shared header names and defaults used by the request handlers and by CachedLocaleProvider's
 * fallback locale.
 */
namespace Notification.Common.Client
{
    public static class Constants
    {
        public const string UiPathHeaderStartsWith = "X-UIPATH-";
        public const string AuthorizationHeader = "Authorization";
        public const string DefaultLocale = "en";
        public const string LocaleHeader = "X-UiPath-Localization";
        public const string AuthScheme = "Bearer";
    }
}
