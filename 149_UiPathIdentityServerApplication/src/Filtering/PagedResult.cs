/*
 * Carries one page of query results together with the total row count across all pages.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Application.Filtering
{
    public class PagedResult<TEntity>
    {
        public long TotalCount { get; set; }

        public IEnumerable<TEntity> Results { get; set; }
    }
}
