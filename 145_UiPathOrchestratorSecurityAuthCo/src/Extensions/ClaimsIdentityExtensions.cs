/*
 * Reads the organization unit, tenant and user ids from ABP claims on a ClaimsIdentity. A null
 * identity or a missing claim yields null.
 */
using System;
using System.Security.Claims;
using Abp.Runtime.Security;

namespace UiPath.Orchestrator.Security.Auth.Common.Extensions
{
    public static class ClaimsIdentityExtensions
    {
        public static long? GetOrganizationUnitId(this ClaimsIdentity identity)
        {
            // TryParse fails on a null value, so a missing claim and a value such as "abc" both
            // give null, while "42" gives 42.
            if (!long.TryParse(identity?.FindFirstValue("http://www.aspnetboilerplate.com/identity/claims/organizationUnitId"), out var organizationUnitId))
                return null;

            return organizationUnitId;
        }

        public static int? GetTenantId(this ClaimsIdentity identity)
        {
            var tenantIdValue = identity?.FindFirstValue("http://www.aspnetboilerplate.com/identity/claims/tenantId");
            if (tenantIdValue == null)
                return null;

            // Unlike the other two readers, a value that is present but non-numeric or out of int
            // range makes Convert.ToInt32 throw instead of returning null.
            return Convert.ToInt32(tenantIdValue);
        }

        public static long? GetUserId(this ClaimsIdentity identity)
        {
            if (!long.TryParse(identity?.FindFirstValue(AbpClaimTypes.UserId), out var userId))
                return null;

            return userId;
        }

        private static string FindFirstValue(this ClaimsIdentity identity, string type)
        {
            return identity?.FindFirst(type)?.Value;
        }
    }
}
