/*
 * Maps the legacy NuGet v2 OData routes onto one shared pipeline. FeedResolverMiddleware finds and
 * authorizes the feed, then ODataActionHandlerMiddleware answers the query. Each route carries its
 * own IResolveFeedFromRoute as endpoint metadata, which is how the shared pipeline tells the feeds
 * apart.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal static class EndpointRouteBuilderExtensions
    {
        public static void MapNuGet2Server(this IEndpointRouteBuilder endpoints)
        {
            var pipeline = endpoints.CreateApplicationBuilder()
                .UseMiddleware<FeedResolverMiddleware>()
                .UseMiddleware<ODataActionHandlerMiddleware>()
                .Build();

            void MapFeed(string routePrefix, IResolveFeedFromRoute feedResolver)
            {
                // The constraint admits only Packages, FindPackagesById() or Search() as the last
                // segment. For example, feed/t1/Search() sets tenant to t1 and action to Search().
                var routePattern = routePrefix + "{action:regex(^(Packages|FindPackagesById\\(\\)|Search\\(\\))$)}";
                endpoints.MapGet(routePattern, pipeline)
                    .WithDisplayName(routePattern)
                    .WithMetadata(feedResolver);
            }

            MapFeed("activities/",              new ResolveFeedByName(StandardFeeds.LibrariesNormalized));

            MapFeed("activities/{tenant}/",     new ResolveFeedByName(StandardFeeds.LibrariesNormalized));

            MapFeed("feed/{tenant}/",           new ResolveFeedByName(StandardFeeds.ProcessesNormalized));

            // The guid constraint lets only a Guid's text through (the route value stays text), which
            // ResolveFeedById parses.
            MapFeed("{feedId:guid}/",           new ResolveFeedById());
        }
    }
}
