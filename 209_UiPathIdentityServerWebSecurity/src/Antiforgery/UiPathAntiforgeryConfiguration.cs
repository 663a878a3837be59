/*
 * Holds the authentication cookie name and header name that the filter reads.
 */
namespace UiPath.IdentityServer.Web.Security.Antiforgery
{
    internal class UiPathAntiforgeryConfiguration
    {
        public string DefaultAuthenticationCookieName { get; set; }
        public string XsrfHeaderName { get; } = Antiforgery.HeaderName;
    }
}
