using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace UiPath.Orchestrator.Core.Extensions.Queryable
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// The rows whose selected value is one of the values; the values go to the database as
        /// parameters, not as literals in the statement.
        /// </summary>
        public static IQueryable<T> WhereInParameterized<T, TValue>(this IQueryable<T> query, Expression<Func<T, TValue>> selector, IEnumerable<TValue> values)
        {
            var list = values.ToList();
            Expression<Func<List<TValue>>> captured = () => list;
            var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { typeof(TValue) }, captured.Body, selector.Body);
            return query.Where(Expression.Lambda<Func<T, bool>>(contains, selector.Parameters));
        }
    }
}
