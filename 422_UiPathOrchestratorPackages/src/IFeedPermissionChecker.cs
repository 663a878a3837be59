using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// Checks the signed-in user's permissions on a feed: tenant permissions on a tenant feed,
    /// folder permissions (from the roles held on the folder's tree) on a folder feed.
    /// </summary>
    public interface IFeedPermissionChecker
    {
        Task<bool> IsGrantedOnStandardFeedAsync(string permissionName);

        Task<bool> IsGrantedOnFolderFeedAsync(Guid feedId, string permissionName);

        Task<bool> IsGrantedAsync(FeedInfo feed, string permissionName);

        Task<IReadOnlyCollection<Guid>> FilterGrantedFolderFeedsAsync(IEnumerable<Guid> feedIds, string permissionName);
    }
}
