/*
 * Runs package listings and version queries against a feed's NuGet client, shaping the results
 * into PackageDto subclasses and applying OData query options. Listing takes one of two paths,
 * chosen by what the client supports. One is a raw IQueryable that takes the OData filter, order
 * and paging directly. The other is the NuGet search API, which takes only a page size, an offset
 * and a search text. Version queries fetch metadata from the client and either let the server page
 * it or page, filter and order it in memory, rewriting any ordering on Version to compare
 * NuGetVersion values instead of strings. Every client comes from the feed chosen by the optional
 * feed id the instance holds.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using AutoMapper;
using Microsoft.OData.UriParser;
using NuGet.Versioning;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    internal sealed class PackageSearchHelper<TDto> where TDto : PackageDto, new()
    {
        private readonly IUnitOfWorkManager _uowManager;
        private readonly IPackagesManager _packagesManager;
        private readonly IMapper _mapper;
        private readonly Guid? _feedId;

        public PackageSearchHelper(IUnitOfWorkManager uowManager, IPackagesManager packagesManager, IMapper mapper, Guid? feedId = default)
        {
            _uowManager = uowManager;
            _packagesManager = packagesManager;
            _mapper = mapper;
            _feedId = feedId;
        }

        /// <summary>
        /// Clients that expose ISupportsRawQuery get the full OData options applied to a database
        /// query; all other clients fall back to the search API.
        /// </summary>
        public async Task<QueryResult<TDto>> FindAllAsync(string searchTerm, IQueryOptions<TDto, string> queryOptions)
        {
            INuGetClient client = await GetNuGetClientAsync();
            var rawQueryClient = client as ISupportsRawQuery;
            if (rawQueryClient != null)
            {
                return await ListUsingQueryableImplAsync(rawQueryClient, searchTerm, queryOptions);
            }

            return await ListUsingSearchImplAsync(client, searchTerm, queryOptions);
        }

        public async Task<QueryResult<TDto>> GetVersionsAsync(string packageId, IQueryOptions<TDto, string> queryOptions)
        {
            // The server can page versions only in its own newest-first order, so paging is pushed
            // down only when there is no $filter and the sole ordering is Version descending. For
            // example, $orderby=Version desc qualifies, while Version desc,Id asc or any $filter
            // fetches every version and processes the list locally.
            bool useClientFiltering = queryOptions.HasFilterQueryOption() || !IsOrderByVersionDescending(queryOptions.GetOrderByClause());

            PackageVersionsFilter filter = new PackageVersionsFilter
            {
                IncludePrerelease = true,
                IncludeUnlisted = false
            };

            if (!useClientFiltering)
            {
                filter.Take = queryOptions.Top;
                filter.Skip = queryOptions.Skip;
            }

            try
            {
                var client = await GetNuGetClientAsync();
                PackageMetadataPage page = await client.GetMetadataAsync(packageId, filter, UiCancellationTokenProvider.Current);
                // When nothing is found, or when the server has already applied Take and Skip, the
                // mapped page is returned as it is.
                if (page.TotalCount == 0 || !useClientFiltering)
                {
                    return QueryResult.Create(page.Items.Select(MapPackageMetadataToDto).ToArray(), page.TotalCount);
                }

                IQueryable<TDto> query = page.Items.Select(MapPackageMetadataToDto).AsQueryable();
                // Applies the OData filter, order and paging in memory to the full version list.
                query = queryOptions.GetPlainListQuery(query) as IQueryable<TDto>;
                // Ordering by the string Version would put 10.0.0 before 9.0.0, so the visitor
                // rewrites such orderings to compare NuGetVersion values.
                OrderByVersionVisitor visitor = new OrderByVersionVisitor();
                query = query.Provider.CreateQuery<TDto>(visitor.Visit(query.Expression));
                return QueryResult.Create(query.ToArray(), page.TotalCount);
            }
            catch (NuGetProtocolException exc)
            {
                throw NuGet3ClientWrapper.WrapException(exc);
            }
        }

        private static string TryExtractSearchTerms(IQueryOptions<TDto, string> queryOptions)
        {
            // Recognizes only a root filter shaped like contains(tolower(x), tolower('text')). For
            // example, contains(tolower(Id), tolower('excel')) yields "excel"; any other shape, or
            // a missing filter, yields null.
            SingleValueFunctionCallNode contains = queryOptions.GetFilterClause()?.Expression as SingleValueFunctionCallNode;
            if (contains != null && string.Equals(contains.Name, "contains", System.StringComparison.OrdinalIgnoreCase))
            {
                QueryNode[] args = contains.Parameters.ToArray();
                SingleValueFunctionCallNode tolower1 = args[0] as SingleValueFunctionCallNode;
                if (tolower1 != null && string.Equals(tolower1.Name, "tolower", System.StringComparison.OrdinalIgnoreCase))
                {
                    SingleValueFunctionCallNode tolower2 = args[1] as SingleValueFunctionCallNode;
                    if (tolower2 != null && string.Equals(tolower2.Name, "tolower", System.StringComparison.OrdinalIgnoreCase))
                    {
                        if (tolower2.Parameters.FirstOrDefault() is ConstantNode constNode)
                        {
                            return constNode.Value as string;
                        }
                    }
                }
            }

            return null;
        }

        private static bool IsOrderByVersionDescending(OrderByClause orderBy)
        {
            // Any secondary ordering disqualifies the clause, since the server sorts on version
            // alone.
            if (orderBy != null && orderBy.ThenBy == null && orderBy.Direction == OrderByDirection.Descending)
            {
                SingleValuePropertyAccessNode propertyNode = orderBy.Expression as SingleValuePropertyAccessNode;
                if (propertyNode != null)
                {
                    return string.Equals("Version", propertyNode.Property.Name, System.StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        private static TDto MapPackageMetadataToDto(IPackageMetadata package)
        {
            var dto = new TDto
            {
                Id = package.Id,
                Version = package.Version.ToNormalizedString(),
                Description = package.Description,
                Authors = package.Authors,
                IsLatestVersion = false,
                Key = package.Id + ":" + package.Version.ToNormalizedString(),
                PublishedUtc = package.Published,
                ReleaseNotes = package.ReleaseNotes,
                Title = package.Title
            };

            return dto.Normalize();
        }

        private static async Task<QueryResult<TDto>> ListUsingSearchImplAsync(INuGetClient client, string searchTerm, IQueryOptions<TDto, string> queryOptions)
        {
            var searchOptions = new SearchOptions
            {
                Take = queryOptions.Top ?? 10,
                Skip = queryOptions.Skip ?? 0,
                IncludeSemVer2 = true,
                IncludePrerelease = true,
                QueryText = string.IsNullOrEmpty(searchTerm) ? TryExtractSearchTerms(queryOptions): searchTerm
            };

            try
            {
                PackageMetadataPage page = await client.SearchAsync(searchOptions, UiCancellationTokenProvider.Current);
                return new QueryResult<TDto>(page.Items.Select(MapPackageMetadataToDto), page.TotalCount);
            }
            catch (NuGetProtocolException exc)
            {
                throw NuGet3ClientWrapper.WrapException(exc);
            }
        }

        private async Task<QueryResult<TDto>> ListUsingQueryableImplAsync(ISupportsRawQuery rawQueryClient, string searchTerm, IQueryOptions<TDto, string> queryOptions)
        {
            // Tenant filters are disabled only inside this block, so the raw query is not
            // restricted to the current tenant.
            using (_uowManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                var query = rawQueryClient.GetRawQuery(true).ProjectTo<TDto>(_mapper);

                if (!string.IsNullOrEmpty(searchTerm))
                {
                    query = query.Where(x => x.Id.Contains(searchTerm));
                }

                // The total is counted first; the list query, with the options' filter, order and
                // paging, runs only when that count is positive.
                int totalCount = await ((IQueryable<TDto>)queryOptions.GetPlainCountQuery(query)).CountAsync();
                TDto[] results = totalCount <= 0
                    ? new TDto[0]
                    : (await (queryOptions.GetPlainListQuery(query) as IQueryable<TDto>).ToArrayAsync());
                return new QueryResult<TDto>(results, totalCount);
            }
        }

        private async Task<INuGetClient> GetNuGetClientAsync()
        {
            // The feed's Packages must be a NuGet3ClientWrapper; any other implementation makes
            // the cast throw InvalidCastException.
            return ((NuGet3ClientWrapper)(await _packagesManager.GetFeedOrDefaultAsync(_feedId)).Packages).NuGetClient;
        }

        /// <summary>
        /// Rewrites OrderBy, OrderByDescending, ThenBy and ThenByDescending calls whose key
        /// selector is x =&gt; x.Version into the same call keyed by new NuGetVersion(x.Version).
        /// Every other node is left unchanged.
        /// </summary>
        private sealed class OrderByVersionVisitor : ExpressionVisitor
        {
            private static readonly PropertyInfo VersionProperty = typeof(TDto).GetProperty("Version");
            private static readonly ConstructorInfo VersionCtor = typeof(NuGetVersion).GetConstructor(new System.Type[] { typeof(string) });

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (IsOrderByMethod(node.Method.Name))
                {
                    if (node.Arguments.ElementAtOrDefault(1) is UnaryExpression unary)
                    {
                        // Queryable ordering methods receive the key selector as a quoted lambda,
                        // which is why a UnaryExpression is unwrapped here; a selector on any
                        // other member falls through.
                        if (unary.Operand is Expression<System.Func<TDto, string>> expr
                            && expr.Body is MemberExpression mem
                            && mem.Member == VersionProperty)
                        {
                            System.Type[] genericArgs = node.Method.GetGenericArguments();
                            // The generic method definition is closed again with the key type set
                            // to NuGetVersion so that it matches the new selector; for example,
                            // OrderBy<TDto,string> becomes OrderBy<TDto,NuGetVersion>.
                            return Expression.Call(node.Object, node.Method.GetGenericMethodDefinition()
                                .MakeGenericMethod(genericArgs[0], typeof(NuGetVersion)),
                                node.Arguments[0],
                                Expression.Quote(Expression.Lambda<System.Func<TDto, NuGetVersion>>(
                                    Expression.New(VersionCtor, mem), 
                                    expr.Parameters)));
                        }
                    }
                }

                // Calls that do not match continue down the tree, so an OrderBy beneath a Skip or
                // Take call is still reached.
                return base.VisitMethodCall(node);
            }

            private static bool IsOrderByMethod(string method)
            {
                return method == "OrderBy" || method == "OrderByDescending" || method == "ThenBy" || method == "ThenByDescending";
            }
        }
    }
}
