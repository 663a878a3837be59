using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server
{
    /// <summary>
    /// Grants a feed permission when the signed-in user holds the package permission behind it on
    /// the feed: reads need Packages.View, an upload Packages.Create, a relist Packages.Edit and a
    /// delete Packages.Delete (folder feeds translate them to their folder names). As on the legacy
    /// feed routes, a user holds none on another tenant's feed, but for a read of the host's
    /// libraries feed or of a public feed.
    /// </summary>
    public class FeedAuthorizationService : IFeedAuthorizationService
    {
        private readonly IFeedPermissionChecker _permissionChecker;

        public FeedAuthorizationService(IFeedPermissionChecker permissionChecker)
        {
            _permissionChecker = permissionChecker;
        }

        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        public virtual Task<bool> IsAuthorizedAsync(InternalFeedInfo feed, FeedPermission permission, string packageId = null)
        {
            if (feed.Tenant?.Id != AbpSession.TenantId
                && !((FeedExtensions.IsHostLibrariesFeed(feed) || feed.IsPublic) && (permission == FeedPermission.Metadata || permission == FeedPermission.Download)))
            {
                return Task.FromResult(false);
            }

            string permissionName = permission switch
            {
                FeedPermission.Upload => "Packages.Create",
                FeedPermission.Relist => "Packages.Edit",
                FeedPermission.Delete => "Packages.Delete",
                _ => "Packages.View",
            };
            return _permissionChecker.IsGrantedAsync(feed, permissionName);
        }
    }
}
