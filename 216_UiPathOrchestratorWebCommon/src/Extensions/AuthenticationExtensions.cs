/*
 * HttpContext helpers that sign the user out of the Identity external and application cookie
 * schemes, and optionally out of the SystemOpenIdConnect scheme. The after-login variant also
 * expires OpenID Connect nonce and SystemOpenIdConnect correlation cookies that arrive on the
 * current request.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;

namespace UiPath.Orchestrator.Web.Common.Extensions
{
    public static class AuthenticationExtensions
    {
        public static async Task SignOutAllSchemesAsync(this HttpContext httpContext, bool external)
        {
            if (external)
            {
                await httpContext.SignOutAsync("SystemOpenIdConnect");
            }

            await httpContext.SignOutAsync(IdentityConstants.ExternalScheme);
            await httpContext.SignOutAsync(IdentityConstants.ApplicationScheme);
        }

        public static async Task SignOutAfterLoginAsync(this HttpContext httpContext)
        {
            // Passes false, so the SystemOpenIdConnect scheme itself is not signed out here.
            await httpContext.SignOutAllSchemesAsync(false);
            foreach (string cookie in httpContext.Request.Cookies.Keys)
            {
                if (cookie.StartsWith(".AspNetCore.OpenIdConnect.Nonce.", StringComparison.InvariantCultureIgnoreCase) ||
                    cookie.StartsWith(".AspNetCore.Correlation.SystemOpenIdConnect.", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Writing an empty value with an expiry one day in the past tells the browser
                    // to delete the cookie. Names are matched by prefix, ignoring case.
                    httpContext.Response.Cookies.Append(cookie, string.Empty, new CookieOptions { Expires = DateTimeOffset.UtcNow.AddDays(-1) });
                }
            }
        }
    }
}
