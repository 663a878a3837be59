using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;

namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// The folders by id, read from the folders of the data layer, each with its package feed: its
    /// own (the process feed before the library feed) or else its tenant's processes feed.
    /// </summary>
    public class OrganizationUnitCache : IOrganizationUnitCache
    {
        private readonly IRepository<UiOrganizationUnit, long> _folders;
        private readonly IRepository<UiOrganizationUnitPackageFeed, long> _folderFeeds;
        private readonly IRepository<UiPackageFeed, Guid> _feeds;

        public OrganizationUnitCache(IRepository<UiOrganizationUnit, long> folders, IRepository<UiOrganizationUnitPackageFeed, long> folderFeeds, IRepository<UiPackageFeed, Guid> feeds)
        {
            _folders = folders;
            _folderFeeds = folderFeeds;
            _feeds = feeds;
        }

        public async Task<IEnumerable<OrganizationUnitCacheItem>> GetAsync(IEnumerable<long> organizationUnitIds)
        {
            var ids = organizationUnitIds.ToList();
            return await ToItemsAsync(await _folders.GetAll().Where(x => ids.Contains(x.Id)).ToListAsync());
        }

        public async Task<OrganizationUnitCacheItem> GetAsync(long organizationUnitId) => (await GetAsync(new[] { organizationUnitId })).FirstOrDefault();

        public async Task<OrganizationUnitCacheItem> GetAsync(long organizationUnitId, int tenantId)
            => (await ToItemsAsync(await _folders.GetAll().Where(x => x.Id == organizationUnitId && x.TenantId == tenantId).ToListAsync())).FirstOrDefault();

        private async Task<List<OrganizationUnitCacheItem>> ToItemsAsync(List<UiOrganizationUnit> folders)
        {
            var folderIds = folders.Select(x => x.Id).ToList();
            var tenantIds = folders.Select(x => x.TenantId).Distinct().ToList();
            var processesFeedName = UiPackageFeed.NormalizeFeedName(StandardFeeds.Processes);
            var folderFeeds = await _folderFeeds.GetAll().Where(x => folderIds.Contains(x.OrganizationUnitId))
                .Join(_feeds.GetAll(), x => x.PackageFeedId, feed => feed.Id, (x, feed) => new { x.OrganizationUnitId, feed.Id, feed.Purpose })
                .ToListAsync();
            var tenantFeeds = await _feeds.GetAll().Where(feed => tenantIds.Contains(feed.TenantId) && feed.NormalizedName == processesFeedName)
                .Select(feed => new { feed.TenantId, feed.Id, feed.Purpose })
                .ToListAsync();

            return folders.Select(folder =>
            {
                var feed = folderFeeds.Where(x => x.OrganizationUnitId == folder.Id).OrderBy(x => x.Purpose == FeedType.ProcessFolder ? 0 : 1)
                    .Select(x => new { x.Id, x.Purpose }).FirstOrDefault()
                    ?? tenantFeeds.Where(x => x.TenantId == folder.TenantId).Select(x => new { x.Id, x.Purpose }).FirstOrDefault();
                return new OrganizationUnitCacheItem
                {
                    Id = folder.Id,
                    Key = folder.Key,
                    FullyQualifiedName = folder.FullyQualifiedName,
                    OwnerId = folder.OwnerId,
                    FeedId = feed?.Id ?? Guid.Empty,
                    FeedType = feed?.Purpose,
                };
            }).ToList();
        }
    }
}
