/*
 * Orders IQueryable sources by a property named in a text sort query, building the key selector as
 * an expression tree so that query providers can translate it. Sort parses the newer 'propertyName
 * asc|desc' form. The older SortLegacy parses 'desc|asc(property_name)' and can hand one named
 * property to a caller-supplied sort function. When it does not, SortLegacy falls back to the same
 * default ordering that Sort uses.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace UiPath.TestManagementHub.Common.Sorting;

public static class SortingModel
{
    [Obsolete("Deprecated. Should use the new sorting function.")]
    private static readonly Regex _Regex = new Regex(SortingConstants.OldSortingRegex, RegexOptions.Compiled);

    private static readonly Regex _ODataRegex = new Regex(SortingConstants.SortingRegex, RegexOptions.Compiled);

    [Obsolete("Deprecated. Should use the new sorting function.")]
    public static IQueryable<TEntity> SortLegacy<TEntity>(this IQueryable<TEntity> source,
        string sortQuery,
        Expression<Func<TEntity,object>> selector = null,
        Func<IQueryable<TEntity>,bool,IQueryable<TEntity>> sortFunc = null)
    {
        // A null sortQuery makes Match throw ArgumentNullException before any format check.
        Match match = _Regex.Match(sortQuery);

        bool descending;

        if (match.Success)
        {
            string queryDirection = match.Groups["direction"].Value;

            // Only a direction equal to OrderDesc, ignoring case, sorts descending; any other
            // captured direction sorts ascending.
            descending = queryDirection.Equals(SortingConstants.OrderDesc, StringComparison.OrdinalIgnoreCase);

            sortQuery = match.Groups["property"].Value;
        }
        else
        {
            throw new ArgumentException("Sort query does not have the right format: 'desc|asc(property_name)'", nameof(sortQuery));
        }
        // Null means no custom handling applied, either because no selector was given or because
        // its member name differs from the requested property.
        IQueryable<TEntity> query = CustomSortHandling(source, sortQuery, descending, selector, sortFunc);

        query ??= DefaultSortHandling(source, sortQuery, descending);

        return query;
    }

    public static IOrderedQueryable<TEntity> Sort<TEntity>(this IQueryable<TEntity> source, string sortQuery)
    {
        Match match = _ODataRegex.Match(sortQuery);

        bool descending;

        if (match.Success)
        {
            sortQuery = match.Groups["property"].Value;

            string queryDirection = match.Groups["direction"].Value;

            descending = queryDirection.Equals(SortingConstants.OrderDesc, StringComparison.OrdinalIgnoreCase);
        }
        else
        {
            throw new ArgumentException("Sort query does not have the right format: 'propertyName asc|desc'", nameof(sortQuery));
        }
        // Unlike SortLegacy, Sort offers no custom sort function, so the property must exist on
        // TEntity.
        return DefaultSortHandling(source, sortQuery, descending);
    }

    private static IQueryable<TEntity> CustomSortHandling<TEntity>(IQueryable<TEntity> source,
        string sortQuery,
        bool sortDescending,
        Expression<Func<TEntity,object>> selector = null,
        Func<IQueryable<TEntity>,bool,IQueryable<TEntity>> sortFunc = null)
    {
        if (selector != null)
        {
            MemberExpression member = GetMemberExpression(selector);

            if (member != null)
            {
                if (sortFunc != null)
                {
                    // The comparison is exact and case-sensitive, so the custom function runs only
                    // when the query names that very member.
                    if (member.Member.Name == sortQuery)
                    {
                        return sortFunc(source, sortDescending);
                    }
                }
                else
                {
                    // A selector without a sort function is rejected, while a sort function given
                    // without a selector is ignored.
                    throw new ArgumentNullException(nameof(sortFunc), "You need to specify a sort function, if you specify a selector.");
                }
            }
            else
            {
                throw new ArgumentException("Selector can only contain MemberExpressions.", nameof(selector));
            }
        }
        return null;
    }

    private static IOrderedQueryable<TEntity> DefaultSortHandling<TEntity>(IQueryable<TEntity> source, string sortQuery, bool sortDescending)
    {
        try
        {
            ParameterExpression parameterExpression = Expression.Parameter(typeof(TEntity),"item");

            MemberExpression memberAccess = Expression.Property(parameterExpression,sortQuery);

            // Builds item => (object)item.Property; the Convert boxes value-type properties so one
            // Func<TEntity, object> type covers all of them.
            Expression<Func<TEntity,object>> expression = Expression.Lambda<Func<TEntity,object>>(Expression.Convert(memberAccess,typeof(object)),parameterExpression);

            if (!sortDescending)
            {
                return Queryable.OrderBy(source,expression);
            }

            return Queryable.OrderByDescending(source,expression);
        }
        catch (ArgumentException)
        {
            // Expression.Property throws ArgumentException when TEntity has no such property; it
            // is rethrown here with a clearer message.
            throw new ArgumentException("sort query sorts for a property that does not exist", nameof(sortQuery));
        }
    }

    private static MemberExpression GetMemberExpression<TEntity>(Expression<Func<TEntity,object>> expression)
    {
        switch (expression.Body)
        {
            case MemberExpression result:
                return result;
            // Selectors on value-type members arrive wrapped in a Convert to object, so the
            // operand is unwrapped; for example, x => x.Id with an int Id.
            case UnaryExpression unary:
                return unary.Operand as MemberExpression;
            default:
                return null;
        }
    }
}
