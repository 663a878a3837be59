/*
 * Reads the user and tenant ids from ABP claims on a ClaimsPrincipal, returning null for a
 * missing, empty or unparsable value.
 */
using System.Security.Claims;
using Abp.Runtime.Security;

namespace UiPath.Orchestrator.Security.Auth.Common.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        public static long? GetUserId(this ClaimsPrincipal claimsPrincipal)
        {
            // The principal itself must not be null, because FindFirst is called on it without a
            // null check.
            var userIdOrNull = claimsPrincipal.FindFirst(AbpClaimTypes.UserId)?.Value;
            if (string.IsNullOrEmpty(userIdOrNull))
                return null;

            if (!long.TryParse(userIdOrNull, out var userId))
                return null;

            return userId;
        }

        public static int? GetTenantId(this ClaimsPrincipal claimsPrincipal)
        {
            var tenantIdOrNull = claimsPrincipal.FindFirst(AbpClaimTypes.TenantId)?.Value;
            if (string.IsNullOrEmpty(tenantIdOrNull))
                return null;

            // A value such as "2147483648" exceeds int range, so TryParse fails and null is
            // returned.
            if (!int.TryParse(tenantIdOrNull, out var tenantId))
                return null;

            return tenantId;
        }
    }
}
