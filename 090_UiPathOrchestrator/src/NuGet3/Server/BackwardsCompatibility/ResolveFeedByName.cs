/*
 * Finds a feed by a fixed feed name within the tenant named in the route. Routes without a
 * {tenant} segment, such as activities/, pass a null tenant name to IFeedsManager.FindFeedAsync.
 */
using Microsoft.AspNetCore.Routing;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal sealed class ResolveFeedByName : IResolveFeedFromRoute
    {
        public ResolveFeedByName(string feedName)
        {
            FeedName = feedName;
        }

        public string FeedName { get; }

        public Task<IFeed> FindFeedAsync(IFeedsManager feedsManager, RouteData routeData, CancellationToken token = default)
        {
            string? tenantName = null;
            if (routeData.Values.TryGetValue("tenant", out var tenantObject))
            {
                tenantName = tenantObject as string;
            }

            return feedsManager.FindFeedAsync(tenantName, FeedName, token);
        }
    }
}
