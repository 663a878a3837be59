/*
 * Edits claims on a principal's primary identity in place; ReplaceClaim is built from removing and
 * then adding a claim of one type.
 */
using System.Security.Claims;

namespace UiPath.IdentityServer.MultiTenant.Identity.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        public static void RemoveClaim(this ClaimsPrincipal principal, string claimType)
        {
            // A null principal makes the call a silent no-op.
            if (principal == null)
            {
                return;
            }

            var identity = principal.Identity as ClaimsIdentity;
            // Only the first claim of this type is found, so duplicates survive one call.
            var claim = identity.FindFirst(claimType);
            if (claim != null)
            {
                identity.RemoveClaim(claim);
            }
        }

        public static void AddClaim(this ClaimsPrincipal principal,
            string claimType,
            string claimValue)
        {
            if (principal == null)
            {
                return;
            }

            var identity = principal.Identity as ClaimsIdentity;
            identity.AddClaim(new Claim(claimType, claimValue));
        }

        public static void ReplaceClaim(this ClaimsPrincipal principal,
            string claimType,
            string claimValue)
        {
            // Removal runs first so the new claim isn't removed; with two old claims, one stays
            // beside the new one.
            principal.RemoveClaim(claimType);
            principal.AddClaim(claimType, claimValue);
        }
    }
}
