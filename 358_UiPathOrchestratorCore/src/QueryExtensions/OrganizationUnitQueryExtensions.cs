/*
 * Narrows queries over entities that belong to an organization unit, either to one unit id or to a
 * set of ids, by appending a Where filter.
 */
using Abp.Organizations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace UiPath.Orchestrator.Core.QueryExtensions
{
    public static class OrganizationUnitQueryExtensions
    {
        public static IQueryable<T> WhereOrganizationUnit<T>(this IQueryable<T> query, long organizationUnitId)
            where T : class, IMustHaveOrganizationUnit
        {
            Expression<Func<T, bool>> predicate = x => x.OrganizationUnitId == organizationUnitId;
            return query.Where(predicate);
        }

        public static IQueryable<T> WhereOrganizationUnitIn<T>(this IQueryable<T> query, IReadOnlyCollection<long> organizationUnitIds)
            where T : class, IMustHaveOrganizationUnit
        {
            // The Contains call sits inside the expression tree, so the query provider receives it
            // rather than running it in memory. An empty id collection matches no rows.
            Expression<Func<T, bool>> predicate = x => organizationUnitIds.Contains(x.OrganizationUnitId);
            return query.Where(predicate);
        }
    }
}
