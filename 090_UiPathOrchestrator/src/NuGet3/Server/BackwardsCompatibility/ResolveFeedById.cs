/*
 * Finds a feed by the Guid in the feedId route value. A missing or unparsable value yields a null
 * feed, which FeedResolverMiddleware answers with 404.
 */
using Microsoft.AspNetCore.Routing;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal sealed class ResolveFeedById : IResolveFeedFromRoute
    {
        public Task<IFeed> FindFeedAsync(IFeedsManager feedsManager, RouteData routeData, CancellationToken token = default)
        {
            if (routeData.Values.TryGetValue("feedId", out var feedObj) && Guid.TryParse(feedObj?.ToString(), out var feedId))
            {
                return feedsManager.GetFeedAsync(feedId, token);
            }
            return Task.FromResult<IFeed>(null!);
        }
    }
}
