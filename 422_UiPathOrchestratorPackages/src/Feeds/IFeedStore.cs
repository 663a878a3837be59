using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// The stored feeds of the current tenant and their links to folders.
    /// </summary>
    public interface IFeedStore
    {
        Task<UiPackageFeed> GetAsync(Guid feedId, CancellationToken token = default);

        Task<IEnumerable<UiPackageFeed>> GetAsync(IEnumerable<Guid> feedIds, CancellationToken token = default);

        Task<UiPackageFeed> FindByNameAsync(string feedName, CancellationToken token = default);

        Task<UiPackageFeed> CreateAsync(UiPackageFeed feed);

        Task UpdateFolderFeedAsync(long folderId, FeedType purpose, CancellationToken token = default);

        Task DeleteAsync(Guid feedId);

        Task UnassignFromFoldersAsync(Guid feedId);

        Task DeleteByTenantIdAsync(int tenantId);

        Task AssignToFolderAsync(Guid feedId, long folderId, FeedAccessType accessType);

        Task<IReadOnlyCollection<UiPackageFeed>> GetStandardFeedsAsync(bool sharedLibraries, CancellationToken token = default);

        Task<IReadOnlyCollection<FeedAssociation>> GetPersonalFeedsAsync(long userId, CancellationToken token = default);

        Task<FeedAssociation> GetFolderFeedAsync(long folderId, CancellationToken token = default);

        Task<IReadOnlyCollection<FeedAssociation>> GetFolderFeedsAsync(CancellationToken token = default);

        Task BulkCreateAsync(IList<UiPackageFeed> feeds);

        Task BulkAssignFeedsToFoldersAsync(IList<(Guid feedId, long folderId, FeedAccessType accessType)> associations);

        Task<Guid> GetProcessesFeedForFolderOrDefaultAsync();

        Task<Guid> GetProcessesFeedForFolderOrDefaultAsync(long? organizationUnitId, int tenantId);
    }

    /// <summary>
    /// A feed with the folder it belongs to (none for a tenant feed) and its address for a client.
    /// </summary>
    public class FeedAssociation
    {
        public UiPackageFeed Feed { get; set; }

        public long? FolderId { get; set; }

        public string FolderName { get; set; }

        public bool IsPersonalFolder { get; set; }

        public string FeedUrl { get; set; }
    }

    /// <summary>
    /// What a folder may do with its feed.
    /// </summary>
    public enum FeedAccessType
    {
        ReadWrite,
        ReadPublish,
    }
}
