/*
 * Ends the legacy pipeline by answering the OData action named in the route, against the feed
 * stored in HttpContext.Items. Each handler builds a package query. ApplyODataQueryOptionsAsync
 * then projects it to ODataPackage, applies the client's validated $filter, $orderby, $skip and
 * $top, and loads the list. Handlers return a Result holding either packages or an Error. Errors
 * are written as XML with their status, and packages as an Atom feed through PackageFeedWriter.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.OData.Extensions;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Query.Validator;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal sealed class ODataActionHandlerMiddleware
    {
        private static readonly Error IdParameterRequired = new Error(400, "ParameterRequired", "'id' query string parameter is required");
        /// <summary>
        /// Only these four options pass validation, so $select or $expand gets a 400. $top=1001 is
        /// rejected by MaxTop, and MaxNodeCount caps how large a $filter or $orderby expression may
        /// be.
        /// </summary>
        private static readonly ODataValidationSettings ODataQueryValidationSettings = new ODataValidationSettings()
        {
            AllowedQueryOptions = AllowedQueryOptions.Top | AllowedQueryOptions.Skip | AllowedQueryOptions.OrderBy | AllowedQueryOptions.Filter,
            MaxTop              = 1000,
            AllowedFunctions    = AllowedFunctions.AllStringFunctions,
            MaxNodeCount        = 5,
        };

        private readonly IMapper _mapper;

        /// <summary>
        /// The next delegate is not stored, so no later middleware runs. The mapper renames
        /// Identifier, LastUpdated and the two SemVer2 latest flags into ODataPackage's names, and
        /// other members map by matching name.
        /// </summary>
        public ODataActionHandlerMiddleware(RequestDelegate next)
        {
            _mapper = new MapperConfiguration(c =>
            {
                c.CreateMap<UiPackageDefinition, ODataPackage>()
                    .ForMember(x => x.Id, map => map.MapFrom(x => x.Identifier))
                    .ForMember(x => x.LastEdited, map => map.MapFrom(x => x.LastUpdated))
                    .ForMember(x => x.IsLatestVersion, map => map.MapFrom(x => x.SemVer2IsLatest))
                    .ForMember(x => x.IsAbsoluteLatestVersion, map => map.MapFrom(x => x.SemVer2IsAbsoluteLatest));
            }
            ).CreateMapper();
        }

        public async Task InvokeAsync(HttpContext httpContext, InternalNuGetClientFactory clientFactory)
        {
            // The cast relies on FeedResolverMiddleware having stored an InternalFeedInfo under
            // "Feed" earlier in the same request.
            var nugetClient = clientFactory.Create((InternalFeedInfo)httpContext.Items["Feed"]!);
            var action = (string) httpContext.GetRouteValue("action");

            Result result;

            // Action names compare ignoring case. Any other name gets PathNotSupported; for
            // example, action Foo gives a 400 saying "/Foo" OData path is not supported.
            if (string.Equals(action, "FindPackagesById()", StringComparison.OrdinalIgnoreCase))
            {
                result = await HandleFindPackagesByIdAsync(httpContext, nugetClient);
            }
            else if (string.Equals(action, "Packages", StringComparison.OrdinalIgnoreCase))
            {
                result = await HandleListPackagesAsync(httpContext, nugetClient);
            }
            else if (string.Equals(action, "Search()", StringComparison.OrdinalIgnoreCase))
            {
                result = await HandleSearchAsync(httpContext, nugetClient);
            }
            else
            {
                result = new Result(new Error(400, "PathNotSupported", $"\"/{action}\" OData path is not supported"));
            }

            if (result.Error is { } error)
            {
                await error.WriteAsync(httpContext);
                return;
            }

            httpContext.Response.ContentType = "application/xml";
            var writer = new PackageFeedWriter(httpContext, nugetClient.Feed, result.Packages);
            await writer.WriteToAsync(httpContext.Response.Body, httpContext.RequestAborted);
        }

        private static ODataQueryOptions<ODataPackage> GetODataQueryOptions(HttpContext httpContext)
        {
            // RouteServices is filled by ODataSetup.ConfigureOData, which must have run before the
            // first request or this throws.
            var serviceProvider = ODataSetup.RouteServices ?? throw new InvalidOperationException("OData services not registered");

            var model = serviceProvider.GetRequiredService<Microsoft.OData.Edm.IEdmModel>();
            // The query options come straight from the client's query string, read with these
            // services; the path is the service root, which the request's own URL names.
            httpContext.ODataFeature().Services = serviceProvider;
            var path = new Microsoft.OData.UriParser.ODataPath();

            return new ODataQueryOptions<ODataPackage>(
                new ODataQueryContext(model, typeof(ODataPackage), path),
                httpContext.Request
            );
        }

        private async Task<Result> ApplyODataQueryOptionsAsync(HttpContext httpContext, System.Linq.IQueryable dbQuery)
        {
            try
            {
                var queryOptions = GetODataQueryOptions(httpContext);
                // Validating before ApplyTo makes disallowed or over-limit options fail as
                // ODataException and become a 400 before any database work.
                queryOptions.Validate(ODataQueryValidationSettings);

                // ProjectTo turns the mapping into a select on the query, so the OData filter and
                // order act on ODataPackage members within one query run by ToListAsync.
                var query = _mapper.ProjectTo<ODataPackage>(dbQuery);
                query = (IQueryable<ODataPackage>)queryOptions.ApplyTo(query);
                return new Result(await query.ToListAsync(httpContext.RequestAborted));
            }
            catch (Microsoft.OData.ODataException ex)
            {
                return new Result(new Error(400, "InvalidODataQuery", ex.Message));
            }
        }

        private Task<Result> HandleSearchAsync(HttpContext httpContext, InternalNuGetClient nugetClient)
        {
            var q = httpContext.Request.Query;

            // Quotes around the OData string literal are trimmed. For example, searchTerm='Excel'
            // becomes excel after lowercasing and is then matched as a substring of NormalizedId.
            // An empty or missing term applies no filter. includePrerelease is true only for the
            // text true, in any case.
            var searchTerm = ((string)q["searchTerm"])?.Trim('\'');
            var includePrerelease = string.Equals((string) q["includePrerelease"], "true", StringComparison.OrdinalIgnoreCase);

            IQueryable<UiPackageDefinition> dbQuery = (IQueryable<UiPackageDefinition>)nugetClient.GetRawQuery(includePrerelease);

            if (!String.IsNullOrEmpty(searchTerm))
            {
                searchTerm = searchTerm.ToLowerInvariant();

                dbQuery = dbQuery.Where(x => x.NormalizedId.Contains(searchTerm));
            }

            return ApplyODataQueryOptionsAsync(httpContext, dbQuery);
        }

        private Task<Result> HandleListPackagesAsync(HttpContext httpContext, InternalNuGetClient nugetClient)
        {
            // Lists the whole feed, passing true for the same flag that Search reads from
            // includePrerelease.
            return ApplyODataQueryOptionsAsync(httpContext, nugetClient.GetRawQuery(true));
        }

        private Task<Result> HandleFindPackagesByIdAsync(HttpContext httpContext, InternalNuGetClient nugetClient)
        {
            // id='My.Pkg' trims to My.Pkg. A missing id or an empty '' both give the 400
            // ParameterRequired error without any query.
            var id = ((string) httpContext.Request.Query["id"])?.Trim('\'');
            if (string.IsNullOrEmpty(id))
            {
                return Task.FromResult(new Result(IdParameterRequired));
            }

            return ApplyODataQueryOptionsAsync(httpContext, nugetClient.GetRawQuery(id));
        }

        /// <summary>
        /// Holds either an Error or a package list, and the single-package constructor also sets
        /// IsSingle.
        /// </summary>
        private sealed class Result
        {
            public Result(Error error)
            {
                Error = error;
            }

            public Result(List<ODataPackage> packages)
            {
                Packages = packages;
            }

            public Result(ODataPackage package)
            {
                Packages = new List<ODataPackage>(capacity: 1) { package };
                IsSingle = true;
            }

            public Error? Error { get; }

            public List<ODataPackage> Packages { get; }

            public bool IsSingle { get; set; }
        }
    }
}
