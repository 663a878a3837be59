using System;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Web.Application.Services;

namespace UiPath.IdentityServer.Web.Services.Extensions
{
    /// <summary>
    /// How a request's user signed in: an interactive cookie session (the identity cookie or the
    /// temporary Windows sign-in cookie), the temporary Windows sign-in, or a host administrator.
    /// </summary>
    public static class ClaimsPrincipalExtensions
    {
        public static bool IsCookieAuthenticated(this ClaimsPrincipal principal)
        {
            return principal?.Identities.Any(i => i.IsAuthenticated &&
                (i.AuthenticationType == IdentityConstants.ApplicationScheme ||
                 i.AuthenticationType == TempWindowsConstants.WindowsAuthTempCookieScheme)) == true;
        }

        public static bool IsTemporaryWindowsLogin(this ClaimsPrincipal principal)
        {
            return principal?.Identities.Any(i => i.IsAuthenticated &&
                i.AuthenticationType == TempWindowsConstants.WindowsAuthTempCookieScheme) == true;
        }

        /// <summary>
        /// The host administrator claim is set by the claims factory for users who hold the Admin
        /// role of the host partition; a temporary Windows sign-in never counts.
        /// </summary>
        public static bool IsHostAdminAuthenticated(this ClaimsPrincipal principal)
        {
            return principal?.Identity?.IsAuthenticated == true
                && !principal.IsTemporaryWindowsLogin()
                && string.Equals(principal.FindFirst(UiClaims.HostAdmin)?.Value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
