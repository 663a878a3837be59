/*
 * Translates a request's OData $filter, $top, $skip and $orderby into the name filter, page
 * number, page size and sort fields of an AiFabric query. Each public constructor takes the
 * options for one DTO type and runs the same three setters, which write separate properties, so
 * their order does not matter. Properties start at defaults (empty name, page 1 of 10, sort by
 * Name ascending) and keep them when the request omits an option or uses an unsupported form of
 * it.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.OData.UriParser;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric
{
    /// <summary>
    /// Encapsulates supported OData query options for AI Fabric APIs, see resource documentation for a list of supported default parameters 
    /// </summary>
    public class AiFabricQueryOptions : IAiFabricQueryOptions
    {
        private const int DefaultPageNum = 1;
        private const int DefaultPageSize = 10;
        private const string DefaultSortBy = "Name";
        private const string SortOrderAscending = "ASC";
        private const string SortOrderDescending = "DESC";
        private const string ContainsFunctionName = "Contains";
        /// <summary>
        /// Stays empty unless a supported contains filter supplies a value.
        /// </summary>
        public string Name { get; protected set; } = string.Empty;

        public int? PageNum { get; protected set; } = DefaultPageNum;
        
        public int? PageSize { get; protected set; } = DefaultPageSize;

        public string SortBy { get; protected set; } = DefaultSortBy;

        public string SortOrder { get; protected set; } = SortOrderAscending;

        public AiFabricQueryOptions(Microsoft.AspNetCore.OData.Query.ODataQueryOptions<MLSkillDto> queryOptions)
        {
            SetQueryOptionValues(queryOptions);
        }

        public AiFabricQueryOptions(Microsoft.AspNetCore.OData.Query.ODataQueryOptions<MLSkillVersionDto> queryOptions)
        {
            SetQueryOptionValues(queryOptions);
        }

        public AiFabricQueryOptions(Microsoft.AspNetCore.OData.Query.ODataQueryOptions<MLPackageVersionDto> queryOptions)
        {
            SetQueryOptionValues(queryOptions);
        }

        public AiFabricQueryOptions(Microsoft.AspNetCore.OData.Query.ODataQueryOptions<MLPackageDto> queryOptions)
        {
            SetQueryOptionValues(queryOptions);
        }

        /// <summary>
        /// Leaves every property at its default for subclasses, which can call the protected
        /// setters themselves.
        /// </summary>
        protected AiFabricQueryOptions()
        {
        }

        /// <summary>
        /// Sets the pagination options values
        /// </summary>
        /// <param name="queryOptions">The query options.</param>
        /// <typeparam name="T">Type of Query Options</typeparam>
        protected void SetPaginationOptionValues<T>(T queryOptions) where T : ODataQueryOptions
        {
            // A missing $top means 10 per page and a missing $skip means offset 0, so a bare
            // request reads page 1 of 10.
            PageSize = queryOptions.Top?.Value ?? DefaultPageSize;
            var skip = queryOptions.Skip?.Value ?? 0;
            // Integer division rounds down, e.g. $skip=25, $top=10 gives page 3; a $top of 0
            // reads page 1.
            PageNum = PageSize == null ? null : PageSize == 0 ? DefaultPageNum : skip / PageSize + 1;
        }

        /// <summary>
        /// Sets the sorting options values
        /// </summary>
        /// <param name="queryOptions">The query options.</param>
        /// <typeparam name="T">Type of Query Options</typeparam>
        protected void SetSortingOptionValues<T>(T queryOptions) where T : ODataQueryOptions
        {
            // Only the first order-by clause and only a direct property reference are used; other
            // expressions, such as function calls, leave SortBy at its current value.
            if (queryOptions.OrderBy?.OrderByClause?.Expression is SingleValuePropertyAccessNode sortByParameter)
            {
                SortBy = sortByParameter.Property?.Name;
            }

            // With no $orderby the direction defaults to ascending.
            SortOrder = queryOptions.OrderBy?.OrderByClause?.Direction == OrderByDirection.Descending ? SortOrderDescending : SortOrderAscending;
        }

        private void SetFilterOptionValues<T>(T queryOptions) where T : ODataQueryOptions
        {
            // AI Fabric currently only supports one query parameter/filter
            if (queryOptions.Filter?.FilterClause?.Expression is SingleValueFunctionCallNode singleValueFunctionCall &&
                string.Equals(singleValueFunctionCall.Name, ContainsFunctionName, StringComparison.OrdinalIgnoreCase))
            {
                // Only a top-level contains call qualifies, matched by name without case, and it
                // must have exactly two arguments; any other filter leaves Name as it was.
                var parameters = singleValueFunctionCall.Parameters.ToList();
                if (parameters.Count == 2)
                {
                    // The second argument must be a non-null literal, e.g. contains(Name,'abc')
                    // sets Name to "abc"; the first argument is not checked.
                    if (parameters[1] is ConstantNode valueParameter && valueParameter.Value != null)
                    {
                        Name = valueParameter.Value.ToString();
                    }
                }
            }
        }

        private void SetQueryOptionValues<T>(T queryOptions) where T : ODataQueryOptions
        {
            SetFilterOptionValues(queryOptions);
            SetPaginationOptionValues(queryOptions);
            SetSortingOptionValues(queryOptions);
        }
    }
}
