/*
 * Helpers for authorization filters. One turns the Windows authentication result into an
 * external-login record keyed by the user's primary SID, and the other tells whether the request's
 * user is authenticated.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Filters;

namespace UiPath.Orchestrator.Web.Authentication
{
    public static class AuthorizationFilterContextExtensions
    {
        public static async Task<ExternalLoginInfo> TryExtractWindowsExternalLogin(this AuthorizationFilterContext context)
        {
            var windowsAuthenticationResult = await context.HttpContext.AuthenticateAsync("Windows");
            var windowsPrincipal = windowsAuthenticationResult.Principal;
            // A null principal and a missing claim both yield a null key here.
            var key = windowsPrincipal?.Claims.FirstOrDefault(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid")?.Value;

            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            // Provider and display name are both Windows, and the primary SID is the provider key
            // the login is matched by.
            return new ExternalLoginInfo(windowsPrincipal, "Windows", key, "Windows");
        }

        public static bool UserIsAuthenticated(this AuthorizationFilterContext context)
        {
            // A missing user or identity counts as not authenticated.
            return context.HttpContext.User?.Identity?.IsAuthenticated == true;
        }

    }
}
