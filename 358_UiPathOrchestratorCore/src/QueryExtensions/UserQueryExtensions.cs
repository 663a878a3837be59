/*
 * Restricts user queries to a single tenant.
 */
using System.Linq;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.QueryExtensions;

public static class UserQueryExtensions
{
    public static IQueryable<UiUser> ApplyTenantFilter(this IQueryable<UiUser> query, int? tenantId)
    {
        // Keeps users whose tenant matches and whose roles all match it. A user with no roles
        // passes the All check.
        return query.Where(u => u.TenantId == tenantId && u.Roles.All(ur => ur.TenantId == tenantId));
    }
}
