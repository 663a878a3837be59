using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// Finds feeds; each lookup gives null when no feed matches.
    /// </summary>
    public interface IFeedsManager
    {
        Task<IFeed> GetFeedAsync(Guid feedId, CancellationToken token = default);

        /// <summary>
        /// A null tenant id looks among the host's feeds.
        /// </summary>
        Task<IFeed> FindFeedAsync(int? tenantId, string feedName, CancellationToken token = default);

        Task<IFeed> FindFeedAsync(string tenantName, string feedName, CancellationToken token = default);

        /// <summary>
        /// The processes feed of the current folder, else the tenant's.
        /// </summary>
        Task<IFeed> GetDefaultProcessesFeedAsync();

        /// <summary>
        /// The tenant's libraries feed, or the host's when libraries are shared.
        /// </summary>
        Task<IFeed> GetDefaultLibrariesFeedAsync();

        /// <summary>
        /// The folder (or personal workspace) whose feed this is; null for a tenant feed.
        /// </summary>
        Task<long?> GetFolderIdByFeedAsync(Guid feedId, long userId);

        /// <summary>
        /// The feeds the user may publish to, with their addresses under the root URL.
        /// </summary>
        Task<IReadOnlyCollection<Feeds.FeedAssociation>> GetAccessibleFeedsAsync(long userId, string rootUrl, Version clientVersion);
    }
}
