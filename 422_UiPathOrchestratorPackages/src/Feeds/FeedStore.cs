/*
 * Stores and looks up package feeds and their links to folders through ABP repositories. Created
 * feeds get the session tenant and a normalized name, and name lookups apply the same
 * normalization so they match. Folder-scoped queries join feeds to the folder link table, and join
 * the organization unit table as well when a folder name or owner is needed. Tenant cleanup
 * deletes package definitions, metadata and folder links before soft-deleting the feeds. The
 * processes-feed lookup tries the folder cache first and falls back to the tenant's standard
 * Processes feed, found by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Abp.Timing;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// Registered as a transient dependency, so each resolution gets a new instance; it keeps no
    /// state of its own beyond the injected services.
    /// </summary>
    public class FeedStore : IFeedStore, IDomainService, ITransientDependency
    {
        private readonly IAbpSession _session;
        private readonly IUiPathRepository<UiPackageFeed, Guid> _packageFeedRepository;
        private readonly IUiPathRepository<UiOrganizationUnitPackageFeed, long> _orgUnitPackageFeedRepository;
        /// <summary>
        /// Joined in the folder queries to supply the folder's fully qualified name, its id and its
        /// owner.
        /// </summary>
        private readonly IRepository<UiOrganizationUnit, long> _organizationUnitRepository;
        private readonly IRepository<Core.Model.Authorization.Folders.UiUserOrganizationUnitRole, long> _userOrganizationUnitsRepository;
        private readonly IOrganizationUnitCache _organizationUnitCache;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public FeedStore(
            IAbpSession session,
            IUiPathRepository<UiPackageFeed, Guid> packageFeedRepository,
            IUiPathRepository<UiOrganizationUnitPackageFeed, long> orgUnitPackageFeedRepository,
            IRepository<UiOrganizationUnit, long> organizationUnitRepository,
            IRepository<Core.Model.Authorization.Folders.UiUserOrganizationUnitRole, long> userOrganizationUnitsRepository,
            IOrganizationUnitCache organizationUnitCache,
            IUnitOfWorkManager unitOfWorkManager)
        {
            _session = session;
            _packageFeedRepository = packageFeedRepository;
            _orgUnitPackageFeedRepository = orgUnitPackageFeedRepository;
            _organizationUnitRepository = organizationUnitRepository;
            _userOrganizationUnitsRepository = userOrganizationUnitsRepository;
            _organizationUnitCache = organizationUnitCache;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Returns null when no feed has the given id.
        /// </summary>
        public async Task<UiPackageFeed> GetAsync(Guid feedId, CancellationToken token = default)
            => await _packageFeedRepository.GetAll()
                .FirstOrDefaultAsync(x => x.Id == feedId, token.CurrentIfDefault());

        /// <summary>
        /// The Contains call becomes an IN filter when the query runs, so an empty id list gives an
        /// empty result.
        /// </summary>
        public async Task<IEnumerable<UiPackageFeed>> GetAsync(IEnumerable<Guid> feedIds, CancellationToken token = default)
            => await _packageFeedRepository.GetAll()
                .Where(x => feedIds.Contains(x.Id))
                .ToListAsync(token.CurrentIfDefault());

        public async Task<UiPackageFeed> FindByNameAsync(string feedName, CancellationToken token = default)
        {
            // Lookups compare the normalized form that CreateAsync and BulkCreateAsync store, and
            // the explicit IsDeleted check skips soft-deleted feeds that share the name.
            var normalizedFeedName = UiPackageFeed.NormalizeFeedName(feedName);
            return await _packageFeedRepository.GetAll()
                .FirstOrDefaultAsync(x => x.IsDeleted == false && x.NormalizedName == normalizedFeedName, token.CurrentIfDefault());
        }

        public Task<UiPackageFeed> CreateAsync(UiPackageFeed feed)
        {
            // Overwrites whatever tenant and normalized name the caller set, so both always follow
            // the session and the feed's Name.
            feed.TenantId = _session.GetTenantId();
            feed.NormalizedName = UiPackageFeed.NormalizeFeedName(feed.Name);
            return _packageFeedRepository.InsertAsync(feed);
        }

        public async Task UpdateFolderFeedAsync(long folderId, FeedType purpose, CancellationToken token = default)
        {
            // Finds the feed linked to the folder. SingleOrDefault fails if the folder is linked
            // to more than one feed.
            var feed = await _packageFeedRepository.GetAll()
                .Join(_orgUnitPackageFeedRepository.GetAll(), feed => feed.Id, folderFeed => folderFeed.PackageFeedId, (feed, folderFeed) => new { feed, folderFeed })
                .Where(h => h.folderFeed.OrganizationUnitId == folderId)
                .Select(h => h.feed)
                .SingleOrDefaultAsync(token.CurrentIfDefault());
            // A folder without a linked feed is left as is, with no error.
            if (feed == null)
                return;

            feed.Purpose = purpose;
            await _packageFeedRepository.UpdateAsync(feed);
        }

        public async Task DeleteAsync(Guid feedId)
        {
            // Folder links are left in place here; UnassignFromFoldersAsync removes them.
            await _packageFeedRepository.DeleteAsync(feedId);
        }

        public async Task UnassignFromFoldersAsync(Guid feedId)
        {
            var feedAssociations = await _orgUnitPackageFeedRepository.GetAll()
                                             .Where(oupf => oupf.PackageFeedId == feedId)
                                             .ToListAsync();
            // Skips the bulk call when the feed has no folder links.
            if (feedAssociations.Any())
                await _orgUnitPackageFeedRepository.BulkSoftDeleteAsync(feedAssociations);
        }

        public async Task DeleteByTenantIdAsync(int tenantId)
        {
            // Deletes the rows that reference feeds (definitions, metadata, folder links) first.
            // The feeds themselves are then only soft-deleted.
            await _packageFeedRepository.DeleteByTenantIdAsync<UiPackageDefinition, long>(tenantId);
            await _packageFeedRepository.DeleteByTenantIdAsync<Metadata.UiPackageMetadata, long>(tenantId);
            await _packageFeedRepository.DeleteByTenantIdAsync<UiOrganizationUnitPackageFeed, long>(tenantId);
            await _packageFeedRepository.SoftDeleteByTenantIdAsync<UiPackageFeed, Guid>(tenantId);
        }

        public async Task AssignToFolderAsync(Guid feedId, long folderId, FeedAccessType accessType)
        {
            // Adds one link row. The creator is the session user, which may be null, and the
            // creation time comes from Clock.Now.
            await _orgUnitPackageFeedRepository.InsertAsync(new UiOrganizationUnitPackageFeed
            {
                OrganizationUnitId = folderId,
                PackageFeedId = feedId,
                TenantId = _session.GetTenantId(),
                AccessType = accessType,
                CreatorUserId = _session.UserId,
                CreationTime = Clock.Now,
            });
        }

        public async Task<IReadOnlyCollection<UiPackageFeed>> GetStandardFeedsAsync(bool sharedLibraries, CancellationToken token = default)
        {
            // Needs a current unit of work that has a tenant; .Value throws when the tenant is
            // null. Example: for tenant 5 with sharedLibraries false, the query returns the
            // Processes and Library feeds of tenant 5. With sharedLibraries true, it returns the
            // Processes feeds of tenant 5 plus the Library feeds whose TenantId is null.
            var processesTenantId = _unitOfWorkManager.Current.GetTenantId().Value;
            var librariesTenantId = sharedLibraries ? (int?)null : processesTenantId;
            var query = _packageFeedRepository.GetAll().Where(feed =>
                (feed.Purpose == FeedType.Processes && feed.TenantId == processesTenantId) ||
                (feed.Purpose == FeedType.Library && feed.TenantId == librariesTenantId));

            // The query is built above but runs only here, inside the using block. That is why
            // disabling the MayHaveTenant filter takes effect and rows with a null TenantId become
            // visible. The filter comes back on when the block ends.
            using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant))
                return await query.ToListAsync(token.CurrentIfDefault());
        }

        public async Task<IReadOnlyCollection<FeedAssociation>> GetPersonalFeedsAsync(long userId, CancellationToken token = default)
        {
            // Goes from feed to folder link to folder and keeps only folders owned by userId. The
            // Where already applies that condition, so IsPersonalFolder is true in every row
            // returned.
            return await _packageFeedRepository.GetAll()
                .Join(_orgUnitPackageFeedRepository.GetAll(), feed => feed.Id, folderFeed => folderFeed.PackageFeedId, (feed, folderFeed) => new { feed, folderFeed })
                .Join(_organizationUnitRepository.GetAll(), h => h.folderFeed.OrganizationUnitId, folder => folder.Id, (h1, folder) => new { h1.feed, folder })
                .Where(x => x.folder.OwnerId == userId)
                .Select(x => new FeedAssociation
                {
                    Feed = x.feed,
                    FolderName = x.folder.FullyQualifiedName,
                    FolderId = x.folder.Id,
                    IsPersonalFolder = x.folder.OwnerId == userId
                }).ToListAsync(token.CurrentIfDefault());
        }

        public async Task<FeedAssociation> GetFolderFeedAsync(long folderId, CancellationToken token = default)
        {
            // Returns the first feed linked to the folder, or null if there is none. Unlike
            // UpdateFolderFeedAsync, extra links do not cause a failure.
            return await _packageFeedRepository.GetAll()
                .Join(_orgUnitPackageFeedRepository.GetAll(),
                    feed => feed.Id,
                    folderFeed => folderFeed.PackageFeedId,
                    (feed, folderFeed) => new { feed, folderFeed })
                .Join(
                    _organizationUnitRepository.GetAll(),
                    h => h.folderFeed.OrganizationUnitId,
                    folder => folder.Id,
                    (h1, folder) => new { h1.feed, h1.folderFeed, folder })
                .Where(x => x.folderFeed.OrganizationUnitId == folderId)
                .Select(x => new FeedAssociation
                {
                    Feed = x.feed,
                    FolderName = x.folder.FullyQualifiedName,
                    FolderId = x.folder.Id
                }).FirstOrDefaultAsync(token.CurrentIfDefault());
        }

        public async Task<IReadOnlyCollection<FeedAssociation>> GetFolderFeedsAsync(CancellationToken token = default)
        {
            // Returns one row per folder link under the active data filters, so a feed linked to
            // three folders appears three times.
            return await _packageFeedRepository.GetAll()
                .Join(
                    _orgUnitPackageFeedRepository.GetAll(),
                    feed => feed.Id,
                    folderFeed => folderFeed.PackageFeedId,
                    (feed, folderFeed) => new { feed, folderFeed })
                .Join(_organizationUnitRepository.GetAll(),
                    h => h.folderFeed.OrganizationUnitId,
                    folder => folder.Id,
                    (h1, folder) => new { h1.feed, folder })
                .Select(x => new FeedAssociation
                {
                    Feed = x.feed,
                    FolderName = x.folder.FullyQualifiedName,
                    FolderId = x.folder.Id
                }).ToListAsync(token.CurrentIfDefault());
        }

        public async Task BulkCreateAsync(IList<UiPackageFeed> feeds)
        {
            // Applies the same tenant and normalized-name stamping as CreateAsync to each feed,
            // changing the caller's objects in place.
            foreach (var feed in feeds)
            {
                feed.TenantId = _session.GetTenantId();
                feed.NormalizedName = UiPackageFeed.NormalizeFeedName(feed.Name);
            }
            await _packageFeedRepository.BulkInsertAsync(feeds, null);
        }

        public async Task BulkAssignFeedsToFoldersAsync(IList<(Guid feedId, long folderId, FeedAccessType accessType)> associations)
        {
            // Select is deferred, so the session tenant, user and Clock.Now are read for each item
            // while BulkInsertAsync enumerates it. Creation times can therefore differ slightly
            // between rows.
            var associationsEntities = associations
                .Select(x => new UiOrganizationUnitPackageFeed
                {
                    OrganizationUnitId = x.folderId,
                    PackageFeedId = x.feedId,
                    TenantId = _session.GetTenantId(),
                    AccessType = x.accessType,
                    CreatorUserId = _session.UserId,
                    CreationTime = Clock.Now
                });
            await _orgUnitPackageFeedRepository.BulkInsertAsync(
                associationsEntities,
                BulkInsertOperationOptions.AutoIdNonAudited);
        }

        public async Task<Guid> GetProcessesFeedForFolderOrDefaultAsync()
        {
            // The tenant comes from the current unit of work when one exists, otherwise from the
            // session. GetValueOrDefault turns a missing unit-of-work tenant into 0, which matches
            // no tenant feed.
            var currentUnitOfWork = _unitOfWorkManager.Current;
            var tenantId = currentUnitOfWork == null
                ? _session.GetTenantId()
                : currentUnitOfWork.GetTenantId().GetValueOrDefault();
            // The folder is chosen the same way: from the unit of work first, then from the
            // session. It may be null, which goes straight to the default feed.
            var organizationUnitId = _unitOfWorkManager.Current != null
                ? _unitOfWorkManager.Current.GetOrganizationUnitId()
                : _session.GetOrganizationUnitId();
            return await GetProcessesFeedForFolderOrDefaultAsync(organizationUnitId, tenantId);
        }

        /// <summary>
        /// Returns the processes feed ID of the folder if it is set, or the default Processes feed.
        /// </summary>
        public async Task<Guid> GetProcessesFeedForFolderOrDefaultAsync(long? organizationUnitId, int tenantId)
        {
            // A cache hit returns the cached FeedId without querying feeds. A null folder id or a
            // cache miss falls through to the tenant's standard Processes feed.
            if (organizationUnitId.HasValue)
            {
                var cacheItem = await _organizationUnitCache.GetAsync(organizationUnitId.Value, tenantId);
                if (cacheItem != null)
                    return cacheItem.FeedId;
            }

            // The standard name goes through the same normalization as stored names.
            // FirstOrDefault over Guid ids returns Guid.Empty when the tenant has no live
            // Processes feed.
            var processFeedName = UiPackageFeed.NormalizeFeedName(StandardFeeds.Processes);
            return await _packageFeedRepository.GetAll()
                .Where(feed => feed.TenantId == tenantId && feed.NormalizedName == processFeedName && feed.IsDeleted == false)
                .Select(feed => feed.Id)
                .FirstOrDefaultAsync();
        }
    }
}
