/*
 * Fixed string names used by authentication code: the cookie name for external sign-in, OpenID
 * Connect claim keys, the end-session path and cookie names.
 */
namespace UiPath.Orchestrator.Core.Authorization
{
    public static class AuthenticationConsts
    {
        public static class External
        {
            public const string CookieName = "Orchestrator.External";
        }

        public static class OpenIdConnect
        {
            public const string AcrTenant = "Acr_tenant";
            public const string AcrHost = "Acr_host";
            public const string EndSessionPath = "/connect/endsession";
            public const string IdToken = "id_token";
            public const string IdTokenCookie = ".uipath.sso";
            /// <summary>
            /// These two are prefixes, not full names: the cookie name carries on after them, so
            /// lookups must match by starts-with.
            /// </summary>
            public const string CookieNoncePrefix = ".AspNetCore.OpenIdConnect.Nonce.";
            public const string CookieCorrelationPrefix = ".AspNetCore.Correlation.SystemOpenIdConnect.";
        }
    }
}
