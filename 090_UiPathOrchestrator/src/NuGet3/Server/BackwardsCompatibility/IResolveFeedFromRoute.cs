/*
 * Turns a legacy route's values into a feed, with one instance attached as metadata to each route.
 */
using Microsoft.AspNetCore.Routing;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    interface IResolveFeedFromRoute
    {
        Task<IFeed> FindFeedAsync(IFeedsManager feedsManager, RouteData routeData, CancellationToken token = default);
    }
}
