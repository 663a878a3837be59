/*
 * Runs an IQueryable as a sorted, paged query and packages the page with a total count.
 * ToPagedResult sorts, pages and runs the query, then works out the total from the unpaged,
 * unsorted source. It issues a second count query only when the page size cannot tell the total.
 * Sorting builds its OrderBy call as an expression at run time, so the query provider can still
 * translate it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace UiPath.IdentityServer.Application.Filtering
{
    public static class QueriableExtensions
    {
        public static async Task<PagedResult<TEntity>> ToPagedResult<TEntity>(this IQueryable<TEntity> query, PagingOptions pagingOptions,
            SortOptions sortOptions = null, CancellationToken cancellationToken = default)
        {
            // Sorting must come before Skip and Take so the page is cut from the ordered sequence.
            var result = await query.ApplySortOptions(sortOptions)
                .ApplyPagingOptions(pagingOptions)
                .ToArrayAsync(cancellationToken);

            var totalCount = await query.GetPagingTotalCount(pagingOptions, result.Length, cancellationToken);

            return new PagedResult<TEntity>
            {
                TotalCount = totalCount,
                Results = result
            };
        }

        public static IQueryable<TEntity> ApplySortOptions<TEntity>(this IQueryable<TEntity> query, SortOptions sortOptions)
        {
            if (!string.IsNullOrWhiteSpace(sortOptions?.SortBy))
                return query.OrderByDynamic(sortOptions.SortBy, sortOptions.SortOrder == SortOrder.Desc);

            return query;
        }

        /// <summary>
        /// Null options, or a zero or negative Skip or Top, leave the query unchanged for that
        /// step.
        /// </summary>
        public static IQueryable<TEntity> ApplyPagingOptions<TEntity>(this IQueryable<TEntity> query, PagingOptions pagingOptions)
        {
            if (pagingOptions?.Skip > 0) query = query.Skip(pagingOptions.Skip);
            if (pagingOptions?.Top > 0) query = query.Take(pagingOptions.Top);
            return query;
        }

        /// <summary>
        /// With no paging options every row was fetched, so the page size is the total. A short
        /// page ends the data: Skip 20, Top 10 and 4 rows gives 24 without another query. A full
        /// page, or an empty page after a skip, leaves the total unknown, so the source query is
        /// counted.
        /// </summary>
        private static async Task<int> GetPagingTotalCount<TEntity>(this IQueryable<TEntity> query, PagingOptions pagingOptions, int pagedCount, CancellationToken cancellationToken = default)
        {
            if (pagingOptions == null) return pagedCount;

            var totalCount = 0;
            if ((pagedCount == 0 && pagingOptions.Skip > 0) || (pagedCount >= pagingOptions.Top))
            {
                totalCount = await query.CountAsync(cancellationToken);
            }
            else
            {
                totalCount = pagedCount + pagingOptions.Skip;
            }

            return totalCount;
        }

        /// <summary>
        /// Builds p =&gt; p.Property and wraps it in Queryable.OrderBy or OrderByDescending.
        /// propertyName must match a public property of TEntity exactly, because GetProperty is
        /// case-sensitive by default.
        /// </summary>
        private static IQueryable<TEntity> OrderByDynamic<TEntity>(this IQueryable<TEntity> source, string propertyName, bool desc)
        {
            string method = desc ? "OrderByDescending" : "OrderBy";
            var type = typeof(TEntity);
            var property = type.GetProperty(propertyName);

            var parameter = Expression.Parameter(type, "p");
            var keySelector = Expression.Lambda(Expression.MakeMemberAccess(parameter, property), parameter);

            // Quote keeps the key selector as an expression tree, which Queryable methods need.
            var resultExpression = Expression.Call(
                typeof(Queryable), method,
                new[] { type, property.PropertyType },
                source.Expression, Expression.Quote(keySelector));

            return source.Provider.CreateQuery<TEntity>(resultExpression);
        }
    }
}
