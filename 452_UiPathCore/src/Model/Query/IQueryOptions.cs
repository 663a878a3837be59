/*
 * Applies OData query options to an IQueryable, skipping options chosen by boolean switches or
 * AllowedQueryOptions flags, and reports whether an order-by option is present.
 */
using System.Linq;
using System.Web.OData.Query;

namespace UiPath.Core.Model.Query
{
    public interface IQueryOptions<TEntity>
    {
        IQueryable<TEntity> ApplyTo(IQueryable<TEntity> query,
            bool stripPagingAndSorting = false,
            bool stripExpand = false);

        IQueryable<TEntity> ApplyTo(IQueryable<TEntity> query,
            AllowedQueryOptions ignoredQueryOptions);

        bool HasOrderByQueryOption();
    }
}
