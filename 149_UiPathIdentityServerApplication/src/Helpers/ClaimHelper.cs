/*
 * Picks a user's email from claims. It tries the short email claim type first, then the WS
 * identity email address claim, then the UPN claim.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using UiPath.IdentityServer.Application.ExtensionMethods;

namespace UiPath.IdentityServer.Application.Helpers
{
    public static class ClaimHelper
    {
        /// <summary>
        /// Retrieve the email from claims.
        /// </summary>
        public static string GetEmail(IEnumerable<Claim> claims)
        {
            // Only the first claim of each type is checked. A value that NullIfWhiteSpace turns
            // into null falls through to the next type, and the result is null when no type
            // remains.
            return claims.FirstOrDefault(x => x.Type == "email")?.Value.NullIfWhiteSpace() ??
                   claims.FirstOrDefault(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress")?.Value.NullIfWhiteSpace() ??
                   claims.FirstOrDefault(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn")?.Value.NullIfWhiteSpace();
        }
    }
}
