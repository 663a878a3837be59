using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.OData;

namespace UiPath.Orchestrator.Application.OData
{
    public static class QueryOptionsExtensions
    {
        /// <summary>
        /// The query with the request's $filter, $orderby, $skip and $top applied ($select and
        /// $expand left out, so the elements keep their type).
        /// </summary>
        public static IQueryable GetPlainListQuery<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions, IQueryable query) =>
            queryOptions.ODataQueryOptions?.ApplyTo(query, AllowedQueryOptions.Select | AllowedQueryOptions.Expand) ?? query;

        /// <summary>
        /// The query with the request's $filter alone applied: what the total count counts.
        /// </summary>
        public static IQueryable GetPlainCountQuery<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions, IQueryable query) =>
            queryOptions.ODataQueryOptions?.ApplyTo(query, AllowedQueryOptions.All & ~AllowedQueryOptions.Filter) ?? query;

        public static List<TEntity> GetList<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions, IQueryable<TEntity> query) =>
            ((IQueryable<TEntity>)queryOptions.GetPlainListQuery(query)).ToList();

        public static Task<List<TEntity>> GetListAsync<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions, IQueryable<TEntity> query) =>
            ((IQueryable<TEntity>)queryOptions.GetPlainListQuery(query)).ToListAsync();

        public static int GetCount<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions, IQueryable<TEntity> query) =>
            ((IQueryable<TEntity>)queryOptions.GetPlainCountQuery(query)).Count();

        public static Task<int> GetCountAsync<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions, IQueryable<TEntity> query) =>
            ((IQueryable<TEntity>)queryOptions.GetPlainCountQuery(query)).CountAsync();

        /// <summary>
        /// The names of the navigation properties that $expand asks for; empty without $expand.
        /// </summary>
        public static string[] GetExpandProperties<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions) =>
            queryOptions.ODataQueryOptions?.SelectExpand?.SelectExpandClause?.SelectedItems
                .OfType<ExpandedNavigationSelectItem>()
                .Select(item => item.PathToNavigationProperty.FirstSegment.Identifier)
                .ToArray() ?? Array.Empty<string>();

        public static bool HasOrderByQueryOption<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions) =>
            queryOptions.ODataQueryOptions?.OrderBy != null;

        public static OrderByClause GetOrderByClause<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions) =>
            queryOptions.ODataQueryOptions?.OrderBy?.OrderByClause;

        public static bool HasFilterQueryOption<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions) =>
            queryOptions.ODataQueryOptions?.Filter != null;

        public static FilterClause GetFilterClause<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions) =>
            queryOptions.ODataQueryOptions?.Filter?.FilterClause;

        /// <summary>
        /// Takes the query apart for a store that doesn't run LINQ: $skip and $top, the first
        /// $orderby key, and a $filter made of comparisons of a property with a constant joined by
        /// 'and', with at most one text search, <c>contains(A,'x') or contains(B,'x')</c>.
        /// Enum literals are handed on with their member's number as value, so a store can compare
        /// them with a stored ordinal whether the query names the member or its number.
        /// A filter of another shape throws NotSupportedException.
        /// </summary>
        public static ExtractedQueryOptions Extract<TEntity, TKey>(this IQueryOptions<TEntity, TKey> queryOptions)
        {
            var options = queryOptions.ODataQueryOptions;
            var extracted = new ExtractedQueryOptions
            {
                Skip = options.Skip?.Value,
                Take = options.Top?.Value
            };

            var orderBy = options.OrderBy?.OrderByClause;
            if (orderBy != null)
            {
                extracted.SortExpression = GetPropertyName(orderBy.Expression)
                    ?? throw new NotSupportedException("Only a property can be sorted by.");
                extracted.SortAscending = orderBy.Direction == OrderByDirection.Ascending;
            }

            var filter = options.Filter?.FilterClause;
            if (filter != null)
            {
                AddFilter(extracted.Filter, filter.Expression);
            }

            return extracted;
        }

        private static void AddFilter(ExtractedFilter extractedFilter, QueryNode node)
        {
            node = Unwrap(node);
            if (node is BinaryOperatorNode binary && binary.OperatorKind == BinaryOperatorKind.And)
            {
                AddFilter(extractedFilter, binary.Left);
                AddFilter(extractedFilter, binary.Right);
                return;
            }

            if (node is BinaryOperatorNode comparison && comparison.OperatorKind != BinaryOperatorKind.Or)
            {
                var propertyName = GetPropertyName(comparison.Left);
                if (propertyName != null && Unwrap(comparison.Right) is ConstantNode constant)
                {
                    extractedFilter.BinaryOperationFilters.Add(new BinaryOperationFilter
                    {
                        PropertyName = propertyName,
                        Value = GetValue(constant),
                        OperatorKind = comparison.OperatorKind
                    });
                    return;
                }
            }
            else if (extractedFilter.ContainsFilter == null)
            {
                var containsFilter = new ContainsFilter();
                if (AddContains(containsFilter, node))
                {
                    extractedFilter.ContainsFilter = containsFilter;
                    return;
                }
            }

            throw new NotSupportedException("The filter can't be taken apart into comparisons and one text search.");
        }

        /// <summary>
        /// Adds the properties of a contains call, or of contains calls joined by 'or' that search
        /// the same text; false for any other node.
        /// </summary>
        private static bool AddContains(ContainsFilter containsFilter, QueryNode node)
        {
            node = Unwrap(node);
            if (node is BinaryOperatorNode binary && binary.OperatorKind == BinaryOperatorKind.Or)
            {
                return AddContains(containsFilter, binary.Left) && AddContains(containsFilter, binary.Right);
            }

            if (node is SingleValueFunctionCallNode call && call.Name == "contains")
            {
                var arguments = call.Parameters.ToList();
                var propertyName = GetPropertyName(arguments[0]);
                if (propertyName == null || Unwrap(arguments[1]) is not ConstantNode constant)
                {
                    return false;
                }

                var value = (string)constant.Value;
                if (containsFilter.PropertyNames.Count > 0 && containsFilter.Value != value)
                {
                    return false;
                }

                containsFilter.PropertyNames.Add(propertyName);
                containsFilter.Value = value;
                return true;
            }

            return false;
        }

        private static object GetValue(ConstantNode constant)
        {
            if (constant.Value is ODataEnumValue enumValue
                && constant.TypeReference?.Definition is IEdmEnumType enumType
                && !long.TryParse(enumValue.Value, out _))
            {
                var member = enumType.Members.FirstOrDefault(m => m.Name == enumValue.Value);
                if (member != null)
                {
                    return new ODataEnumValue(member.Value.Value.ToString(), enumValue.TypeName);
                }
            }

            return constant.Value;
        }

        private static string GetPropertyName(QueryNode node)
        {
            return Unwrap(node) is SingleValuePropertyAccessNode property ? property.Property.Name : null;
        }

        private static QueryNode Unwrap(QueryNode node)
        {
            while (node is ConvertNode convert)
            {
                node = convert.Source;
            }

            return node;
        }
    }
}
