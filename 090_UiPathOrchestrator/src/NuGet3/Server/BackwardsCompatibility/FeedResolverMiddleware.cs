/*
 * Resolves which package feed a legacy request targets and checks that the caller may read it. The
 * route's resolver looks the feed up inside a unit of work with tenant filters off, and only
 * internal feeds pass. Failures end the request with a 404, 401 or 403 Error body. On success the
 * rest of the pipeline runs with tenant filters back on and the tenant set to the feed's.
 */
using Abp.Domain.Uow;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal sealed class FeedResolverMiddleware
    {
        private static readonly Error FeedNotFound = new Error(404, "FeedNotFound", "Feed does not exist");
        private static readonly Error AuthenticationRequired = new Error(401, "AuthenticationRequired", "Feed not public, authentication required");
        private static readonly Error NotAuthorized = new Error(403, "NotAuthorized", "User does not have access to this feed");

        private readonly RequestDelegate        _next;
        private readonly IUnitOfWorkManager     _uowManager;

        public FeedResolverMiddleware(RequestDelegate next, IUnitOfWorkManager uowManager)
        {
            _next            = next;
            _uowManager      = uowManager;
        }

        /// <summary>
        /// IFeedsManager comes as an InvokeAsync parameter, so it is resolved from the request's
        /// services on each call, while the constructor's dependencies live as long as the
        /// middleware.
        /// </summary>
        public async Task InvokeAsync(HttpContext httpContext, IFeedsManager feedsManager)
        {
            var endpoint = httpContext.GetEndpoint();
            var resolver = endpoint?.Metadata.GetMetadata<IResolveFeedFromRoute>();
            if (resolver == null)
            {
                // The feed cannot be chosen without the route's resolver, so an endpoint lacking
                // one is a setup error rather than a 404.
                throw new InvalidOperationException("Endpoint feed resolver not properly registered");
            }

            var uow = _uowManager.Begin(CreateUowOptions());
            try
            {
                IFeed? feed;

                try
                {
                    feed = await resolver.FindFeedAsync(feedsManager, httpContext.GetRouteData(), httpContext.RequestAborted);
                }
                catch (NotFoundException)
                {
                    feed = null;
                }

                if (!(feed?.FeedInfo is InternalFeedInfo internalFeed))
                {
                    await FeedNotFound.WriteAsync(httpContext);
                    return;
                }

                if (!Authorize(httpContext, internalFeed, out var error))
                {
                    await error!.WriteAsync(httpContext);
                    return;
                }

                // Downstream package queries are scoped to the feed's tenant, and a host feed with
                // no tenant passes a null id.
                using (_uowManager.Current.EnableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
                using (_uowManager.Current.SetTenantId(feed.FeedInfo.Tenant?.Id, false))
                {
                    // ODataActionHandlerMiddleware reads the feed back from this key.
                    httpContext.Items["Feed"] = internalFeed;
                    await _next(httpContext);
                }
            }
            finally
            {
                uow?.Dispose();
            }
        }

        /// <summary>
        /// Public feeds need nothing. Otherwise the caller must be signed in, else 401. The caller
        /// must also belong to the feed's tenant, or the feed must be the host libraries feed, else
        /// 403. A user with no identifier also gets 403. Two null tenant ids compare equal, so a
        /// host user matches a host feed.
        /// </summary>
        private static bool Authorize(HttpContext httpContext, InternalFeedInfo feed, out Error? error)
        {
            error = null;

            if (feed.IsPublic)
            {
                return true;
            }

            // no public access, auth required
            if (!httpContext.User.Identity.IsAuthenticated)
            {
                error = AuthenticationRequired;
                return false;
            }

            var uid = httpContext.User.Identity.GetUserIdentifierOrNull();
            if (uid != null)
            {
                if (uid.TenantId == feed.Tenant?.Id || FeedExtensions.IsHostLibrariesFeed(feed))
                {
                    return true;
                }
            }

            error = NotAuthorized;
            return false;
        }

        private static UnitOfWorkOptions CreateUowOptions()
        {
            var options = new UnitOfWorkOptions()
            {
                IsTransactional = false,
            };
            // With both tenant filters off, rows of every tenant and of the host are visible to
            // the lookup until the using block turns them back on.
            options.FilterOverrides.Add(new DataFilterConfiguration(AbpDataFilters.MayHaveTenant, false));
            options.FilterOverrides.Add(new DataFilterConfiguration(AbpDataFilters.MustHaveTenant, false));
            return options;
        }
    }
}
