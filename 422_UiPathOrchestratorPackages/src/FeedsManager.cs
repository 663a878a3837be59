/*
 * Turns stored package feed records into live IFeed instances, and creates, looks up and deletes
 * the standard tenant feeds, folder feeds and personal workspace feeds. Records come from Store
 * and, for folders, from the organization unit cache; feed lookups pass each record to
 * CreateFeedInstanceAsync, which checks the owning tenant and has the feed factory build an
 * internal or external feed. FindFeedAsync(string) memoizes results in the current unit of work's
 * Items, so one operation reuses one feed instance. Several methods read or override the ambient
 * unit of work's tenant id and data filters, so they need an active unit of work.
 */
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Abp.MultiTenancy;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Settings;
using UiPath.Orchestrator.Packages.Storage;
using UiPath.Orchestrator.Resources.Util;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// Methods here use _uowManager.Current directly, for the tenant id, data filters, Items and
    /// SaveChangesAsync, so an ambient unit of work must be active when they run.
    /// </summary>
    [UnitOfWork]
    public class FeedsManager : IFeedsManager
    {
        private readonly IUnitOfWorkManager _uowManager;
        private readonly ITenantCache _tenantCache;
        private readonly IFeedFactory _feedFactory;
        private readonly IUiSettingManager _settingManager;
        private readonly IDataProtectionService _dataProtection;
        private readonly IOrganizationUnitCache _organizationUnitCache;
        private readonly IFeedPermissionChecker _permissionChecker;
        private readonly IPackageDefinitionRepository _packageDefinitionsRepository;
        private readonly IPackageMetadataRepository _packageMetadataRepository;

        /// <summary>
        /// The feed store is exposed through the Store property, and every other dependency is kept
        /// in a private field.
        /// </summary>
        public FeedsManager(
            IFeedStore feedStore,
            IUiSettingManager settingManager,
            IPackageDefinitionRepository packageDefinitionsRepository,
            IPackageMetadataRepository packageMetadataRepository,
            IDataProtectionService dataProtection,
            IFeedFactory feedFactory,
            IUnitOfWorkManager uowManager,
            ITenantCache tenantCache,
            IOrganizationUnitCache organizationUnitCache,
            IFeedPermissionChecker permissionChecker)
        {
            Store = feedStore;
            _uowManager = uowManager;
            _tenantCache = tenantCache;
            _feedFactory = feedFactory;
            _settingManager = settingManager;
            _dataProtection = dataProtection;
            _organizationUnitCache = organizationUnitCache;
            _permissionChecker = permissionChecker;
            _packageDefinitionsRepository = packageDefinitionsRepository;
            _packageMetadataRepository = packageMetadataRepository;

            // Events are dropped until a real bus is assigned to EventBus, because the null bus
            // ignores whatever is triggered on it.
            EventBus = NullEventBus.Instance;
        }

        /// <summary>
        /// Settable so the container can inject a real bus through the property;
        /// DeleteFolderFeedAsync raises its event here.
        /// </summary>
        public IEventBus EventBus { get; set; } = NullEventBus.Instance;

        public IFeedStore Store { get; }

        public virtual async Task<IFeed> GetFeedAsync(Guid feedId, CancellationToken token = default)
        {
            // A null entity from the store gives a null IFeed, because CreateFeedInstanceAsync
            // returns NullTask for null.
            UiPackageFeed entity = await Store.GetAsync(feedId, token);
            return await CreateFeedInstanceAsync(entity);
        }

        public virtual async Task<IFeed> GetDefaultProcessesFeedAsync()
        {
            // The store first resolves the feed id to use, and that id then goes through the
            // normal id lookup and tenant check.
            return await GetFeedAsync(await Store.GetProcessesFeedForFolderOrDefaultAsync());
        }

        public virtual Task<IFeed> GetDefaultLibrariesFeedAsync()
        {
            // Routed through the unit-of-work cached lookup, so a shared libraries setting can
            // redirect this call to the host libraries feed.
            return FindFeedAsync(StandardFeeds.Libraries);
        }

        public async Task<IDictionary<long, IFeed>> GetFolderFeedsAsync(long[] folderIds, CancellationToken token = default)
        {
            IEnumerable<OrganizationUnitCacheItem> folders = await _organizationUnitCache.GetAsync(folderIds);
            // Only folders whose feed type is ProcessFolder or LibraryFolder have their feed
            // fetched; Distinct fetches a feed shared by several folders once.
            List<Guid> feedIds = folders.Where(x => x.FeedType.In(FeedType.ProcessFolder, FeedType.LibraryFolder))
                .Select(x => x.FeedId).Distinct().ToList();

            IEnumerable<UiPackageFeed> feeds = await Store.GetAsync(feedIds);
            var folderFeeds = feeds.ToDictionary(x => x.Id, x => x);

            var result = new Dictionary<long, IFeed>();
            foreach (OrganizationUnitCacheItem folder in folders)
            {
                // Every requested folder gets an entry: for example, folder 1 (ProcessFolder, feed
                // A) and folder 2 (another type) give {1: instance of A, 2: null}.
                result[folder.Id] = folderFeeds.TryGetValue(folder.FeedId, out UiPackageFeed feed) ? await CreateFeedInstanceAsync(feed) : null;
            }

            return result;
        }

        public async Task<IFeed> GetFolderFeedOrDefaultAsync(long folderId, CancellationToken token = default)
        {
            // Unlike the bulk GetFolderFeedsAsync, this overload does not filter on the folder's
            // feed type and loads whatever FeedId the folder holds.
            OrganizationUnitCacheItem folder = await _organizationUnitCache.GetAsync(folderId);
            UiPackageFeed feed = await Store.GetAsync(folder.FeedId, token);

            return await CreateFeedInstanceAsync(feed);
        }

        public async Task<IDictionary<long, IFeed>> GetFolderFeedOrDefaultAsync(long[] folderIds, CancellationToken token = default)
        {
            IEnumerable<OrganizationUnitCacheItem> folders = await _organizationUnitCache.GetAsync(folderIds);

            var result = new Dictionary<long, IFeed>();
            foreach (OrganizationUnitCacheItem folder in folders)
            {
                // Each feed is fetched with its own store call, one after another, so the number
                // of store calls grows with the number of folders.
                UiPackageFeed feedEntity = await Store.GetAsync(folder.FeedId, token);

                result[folder.Id] = await CreateFeedInstanceAsync(feedEntity);
            }

            return result;
        }

        public async Task<long?> GetFolderIdByFeedAsync(Guid feedId, long userId)
        {
            // Folder feed associations are searched first, and only when none matches are the
            // given user's personal workspace feeds tried; the result is null if neither contains
            // the feed.
            long? folderId = (await Store.GetFolderFeedsAsync())
                .ToList()
                .Where(f => f.Feed.Id == feedId)
                .Select(f => f.FolderId).FirstOrDefault();

            if (folderId == null)
            {
                folderId = (await Store.GetPersonalFeedsAsync(userId))
                    .Where(f => f.Feed.Id == feedId)
                    .Select(f => f.FolderId).FirstOrDefault();
            }

            return folderId;
        }

        public virtual async Task<IFeed> FindFeedAsync(string feedName, CancellationToken token = default)
        {
            var uow = _uowManager.Current;

            // we cache the feed within the unit of work
            // this will be used each time a package installation/restore is performed to obtain the storage provider and internal feed information
            // because the feed data provider has a NuGet cache inside, we want to use the same instance of the feed provider across the entire operation
            int? tenantId = uow.GetTenantId();
            // For example, tenant 5 and feed name X give "feed:5:X", and a host call with no
            // tenant id gives "feed:0:X"; the name part is case-sensitive.
            string feedKey = $"feed:{tenantId.GetValueOrDefault()}:{feedName}";

            object cachedFeed;
            // A key that is present but holds something other than an IFeed, including a stored
            // null result, is looked up again and overwritten.
            if (!uow.Items.TryGetValue(feedKey, out cachedFeed) || !(cachedFeed is IFeed feed))
            {
                feed = await FindFeedAsync(tenantId, feedName, token);
                uow.Items[feedKey] = feed;
            }

            return feed;
        }

        public virtual Task<IFeed> FindFeedAsync(string tenantName, string feedName, CancellationToken token = default)
        {
            // An empty tenant name means a host-level lookup with no tenant id.
            if (string.IsNullOrEmpty(tenantName))
            {
                return FindFeedAsync((int?)null, feedName, token);
            }

            // An unknown tenant name, or a cache item that is not a UiTenantCacheItem, falls
            // through to a null result.
            var tenant = _tenantCache.GetOrNull(tenantName);

            if (tenant is UiTenantCacheItem t)
            {
                return FindFeedAsync(t.Id, feedName, token);
            }

            return NullTask;
        }

        /// <summary>
        /// A single completed task with a null result, reused wherever no feed is found, so no new
        /// task is allocated.
        /// </summary>
        private static readonly Task<IFeed> NullTask = Task.FromResult<IFeed>(null);

        public virtual async Task<IFeed> FindFeedAsync(int? tenantId, string feedName, CancellationToken token = default)
        {
            // The libraries name is matched case-insensitively, and when the tenant uses shared
            // libraries the lookup moves to the host feed with a null tenant id.
            if (string.Equals(feedName, StandardFeeds.Libraries, StringComparison.OrdinalIgnoreCase) && await _settingManager.IsSharedLibrariesFeedAsync(tenantId))
            {
                tenantId = null;
            }

            // Turning on the MayHaveTenant filter and setting the tenant id limits the name lookup
            // to that tenant, or to the host when the id is null; both changes are undone when the
            // using blocks end.
            using (_uowManager.Current.EnableFilter(AbpDataFilters.MayHaveTenant))
            using (_uowManager.Current.SetTenantId(tenantId))
            {
                UiPackageFeed entity = await Store.FindByNameAsync(feedName, token);
                return await CreateFeedInstanceAsync(entity);
            }
        }

        public virtual async Task CreateStandardFeedsAsync()
        {
            IReadOnlyList<Abp.Configuration.ISettingValue> settingValues = await _settingManager.GetAllSettingValuesForApplicationAsync();
            // Application-level settings are used here; keys are matched case-insensitively, so
            // "deploymenturl" and "DeploymentUrl" hit the same entry.
            Dictionary<string, string> settings = settingValues.ToDictionary(x => x.Name, x => x.Value, StringComparer.OrdinalIgnoreCase);

            UiPackageFeed processesFeed = await CreateStandardFeedAsync(new UiPackageFeed
            {
                Name = StandardFeeds.Processes,
                Purpose = FeedType.Processes,
            }, settings);

            UiPackageFeed librariesFeed = await CreateStandardFeedAsync(new UiPackageFeed
            {
                Name = StandardFeeds.Libraries,
                Purpose = FeedType.Library,
            }, settings);

            // The new feeds are saved before any tenant setting is changed.
            await _uowManager.Current.SaveChangesAsync();

            if (!processesFeed.IsExternal)
            {
                // The generated API key is copied into the tenant setting so that the setting and
                // the internal feed keep the same key; TenantId.Value throws if the saved feed has
                // no tenant id.
                await _settingManager.ChangeSettingForTenantAsync(
                    processesFeed.TenantId.Value,
                    "NuGet.Packages.ApiKey",
                    processesFeed.ApiKey);
            }

            // External libraries feeds keep whatever API key came from the settings, and the
            // tenant setting is not changed.
            if (!librariesFeed.IsExternal)
            {
                await _settingManager.ChangeSettingForTenantAsync(
                    librariesFeed.TenantId.Value,
                    "NuGet.Activities.ApiKey",
                    librariesFeed.ApiKey);
            }
        }

        public async Task CreateFolderFeedAsync(long folderId, FeedType feedType)
        {
            // Only folder feed types are accepted; any other value throws before anything is
            // created.
            if (feedType != FeedType.ProcessFolder && feedType != FeedType.LibraryFolder)
            {
                throw new ArgumentException($"Feed type {feedType} is not supported.", nameof(feedType));
            }

            var feedId = Guid.NewGuid();
            // The name uses the processes prefix even for library folder feeds, and the appended
            // guid keeps each name unique.
            UiPackageFeed entity = await Store.CreateAsync(new UiPackageFeed
            {
                Id = feedId,
                Name = $"{StandardFeeds.Processes}-{feedId}",
                Purpose = feedType,
                AuthenticationType = FeedAuthenticationType.WindowsAuthentication
            });

            // Process folders get ReadWrite access and library folders get ReadPublish.
            var accessType = feedType == FeedType.ProcessFolder ? FeedAccessType.ReadWrite : FeedAccessType.ReadPublish;
            await Store.AssignToFolderAsync(entity.Id, folderId, accessType);
        }

        public virtual Task DeleteTenantFeedsAsync(int tenantId)
        {
            return Store.DeleteByTenantIdAsync(tenantId);
        }

        public async Task DeleteFolderFeedAsync(long folderId)
        {
            UiPackageFeed entity;
            // The soft-delete filter is off only while the feed is looked up, so a feed that is
            // already soft-deleted is still found; a folder without a feed returns quietly.
            using (_uowManager.Current.DisableFilter(AbpDataFilters.SoftDelete))
            {
                entity = (await Store.GetFolderFeedAsync(folderId))?.Feed;
                if (entity == null)
                {
                    return;
                }
            }
            
            IFeed feed = await CreateFeedInstanceAsync(entity);
            // External feeds, and internal ones that do not allow package deletion, stay as they
            // are and stay assigned to the folder.
            if (!(feed.FeedInfo is InternalFeedInfo internalFeed) || !internalFeed.AllowPackageDeletion)
            {
                // only feeds that allow package deletion are removed together with their packages
                return;
            }

            // The feed is unassigned from its folders, then its package definitions and metadata
            // are soft-deleted, then the feed itself is deleted, and the event is raised last.
            await Store.UnassignFromFoldersAsync(internalFeed.Id);

            // must delete the package definitions and metadata as well
            await _packageDefinitionsRepository.SoftDeleteByFeedIdAsync(internalFeed.Id);
            await _packageMetadataRepository.SoftDeleteByFeedIdAsync(internalFeed.Id);

            await Store.DeleteAsync(internalFeed.Id);

            await EventBus.TriggerAsync(new FeedDeletedEventData(internalFeed));
        }

        public async Task<IReadOnlyCollection<FeedAssociation>> GetAccessibleFeedsAsync(long userId, string rootUrl, Version clientVersion)
        {
            // A host context has no tenant id and throws at once.
            int tenantId = _uowManager.Current.GetTenantId() ?? throw new InvalidOperationException("A tenant is required for this operation.");

            var accessibleFeeds = new List<FeedAssociation>();

            // add standard tenant feeds
            bool sharedLibraries = await _settingManager.IsSharedLibrariesFeedAsync(tenantId);
            // The shared libraries flag goes to the store so it can pick the standard libraries
            // feed that matches the setting.
            IReadOnlyCollection<UiPackageFeed> tenantFeeds = await Store.GetStandardFeedsAsync(sharedLibraries);
            accessibleFeeds.AddRange(tenantFeeds.Select(x => new FeedAssociation { Feed = x }));

            // add folder feeds
            IReadOnlyCollection<FeedAssociation> folderFeedAssociations;
            // Clients at 20.8 or later get folder feeds: for example, 20.10 qualifies and 19.10
            // does not.
            if (clientVersion >= new Version(20, 8))
            {
                folderFeedAssociations = await Store.GetFolderFeedsAsync();
                FeedAssociation[] folderFeeds = folderFeedAssociations.ToArray();
                IReadOnlyCollection<Guid> folderFeedIds =
                    await _permissionChecker.FilterGrantedFolderFeedsAsync(folderFeeds.Select(x => x.Feed.Id).ToArray(), "FolderPackages.Create");

                // only keep the folder feeds for which the user has permission to create packages
                accessibleFeeds.AddRange(folderFeeds.Where(x => folderFeedIds.Contains(x.Feed.Id)));
            }
            
            // add personal workspace feeds
            IReadOnlyCollection<FeedAssociation> personalWorkspaceFeedAssociations = await Store.GetPersonalFeedsAsync(userId);

            // Newer clients get every personal workspace feed the store returns for the user;
            // older ones get at most the one marked as a personal folder.
            if (clientVersion >= new Version(20, 8))
            {
                accessibleFeeds.AddRange(personalWorkspaceFeedAssociations);
            }
            else
            {
                // for previous versions, we're sending only the personal workspace feed for the connected user (if any)
                FeedAssociation personalWorkspaceFeedAssociation = personalWorkspaceFeedAssociations.SingleOrDefault(x => x.IsPersonalFolder);
                if (personalWorkspaceFeedAssociation != null)
                {
                    accessibleFeeds.Add(personalWorkspaceFeedAssociation);
                }
            }

            foreach (FeedAssociation feed in accessibleFeeds)
            {
                // we need an instance of the feed just to calculate and return its address
                // the feed name is replaced with a friendly name (i.e. display name) for the client
                IFeed instance = await CreateFeedInstanceAsync(feed.Feed);

                feed.FeedUrl = instance.GetFeedAddress(rootUrl);
                // The returned entities' Name is overwritten with a translated label; library
                // feeds are labelled shared or tenant by the same setting used above, and any
                // other purpose throws NotSupportedException.
                feed.Feed.Name = feed.Feed.Purpose switch
                {
                    FeedType.Processes => Translator.Translate("FeedNameTenantProcesses"),
                    FeedType.Library   => sharedLibraries ? Translator.Translate("FeedNameSharedLibraries") : Translator.Translate("FeedNameTenantLibraries"),
                    FeedType.ProcessFolder => feed.IsPersonalFolder ? Translator.Translate("FeedNamePersonalWorkspace") : Translator.Translate("FeedNameFolderFeed", feed.FolderName),
                    FeedType.LibraryFolder => Translator.Translate("FeedNameFolderFeed", feed.FolderName),
                    _ => throw new NotSupportedException("Invalid feed purpose."),
                };
            }

            return accessibleFeeds;
        }

        public async Task CreatePersonalWorkspaceFeedsAsync(IEnumerable<long> personalWorkspaceIds)
        {
            // All feeds and associations are built in memory first so that the store gets two bulk
            // calls instead of one call per workspace.
            var associations = new List<(Guid FeedId, long FolderId, FeedAccessType AccessType)>();
            var feeds = new List<UiPackageFeed>();

            foreach (long personalWorkspaceId in personalWorkspaceIds)
            {
                Guid id = Guid.NewGuid();
                // Each workspace id gets its own new ProcessFolder feed with a fresh guid, so an
                // id listed twice gets two feeds.
                feeds.Add(new UiPackageFeed
                {
                    Id = id,
                    Name = $"{StandardFeeds.Processes}-{id}",
                    Purpose = FeedType.ProcessFolder,
                    AuthenticationType = FeedAuthenticationType.WindowsAuthentication
                });
                
                associations.Add((id, personalWorkspaceId, FeedAccessType.ReadWrite));
            }

            // Feeds are created before they are assigned, because the assignments refer to the new
            // feed ids.
            await Store.BulkCreateAsync(feeds);
            await Store.BulkAssignFeedsToFoldersAsync(associations);
        }
        
        private static void SetFeedDefaults(UiPackageFeed feed, Dictionary<string, string> settings)
        {
            // The Processes purpose reads one set of setting names, and any other purpose reads
            // the libraries set.
            bool isTenantFeed = feed.Purpose == FeedType.Processes;

            // isInternal server setting (used for on-premise installs)
            // because there's no tenant for the standard feeds (they are accessible to all tenants)
            // we must use application settings (not tenancy)
            if (settings.TryGetValue(isTenantFeed ? "InternalDeployment" : "Deployment.Libraries.Internal", out string isInternalSettingValue) &&
                string.Equals(isInternalSettingValue?.Trim(), "false", StringComparison.OrdinalIgnoreCase))
            {
                feed.IsExternal = true;
            }

            // Blank or whitespace values are ignored here and below, so an empty setting never
            // clears a value already on the feed.
            if (settings.TryGetValue(isTenantFeed ? "DeploymentUrl" : "Deployment.Libraries.Url", out string externalUrl) && !string.IsNullOrWhiteSpace(externalUrl))
            {
                feed.ExternalUrl = externalUrl;
            }

            // The authentication type is parsed case-insensitively, and an unparsable value leaves
            // both AuthenticationType and IsPublic unchanged.
            if (settings.TryGetValue(isTenantFeed ? "Deployment.Processes.AuthenticationType" : "Deployment.Libraries.AuthenticationType", out string authenticationType) &&
                Enum.TryParse(authenticationType, true, out FeedAuthenticationType authType))
            {
                feed.AuthenticationType = authType;
                // Windows authentication makes the feed non-public, overriding the public flag
                // that CreateStandardFeedAsync sets first; any other parsed type sets IsPublic to
                // true.
                feed.IsPublic = authType != FeedAuthenticationType.WindowsAuthentication;
            }

            if (settings.TryGetValue(isTenantFeed ? "NuGet.Packages.ApiKey" : "NuGet.Activities.ApiKey", out string apiKey) && !string.IsNullOrWhiteSpace(apiKey))
            {
                feed.ApiKey = apiKey;
            }

            if (settings.TryGetValue(isTenantFeed ? "DeploymentBasicUsername" : "Deployment.Libraries.BasicUsername", out string basicUsername) && !string.IsNullOrWhiteSpace(basicUsername))
            {
                feed.BasicUserName = basicUsername;
            }

            if (settings.TryGetValue(isTenantFeed ? "DeploymentBasicPassword" : "Deployment.Libraries.BasicPassword", out string basicPassword) && !string.IsNullOrWhiteSpace(basicPassword))
            {
                feed.BasicPassword = basicPassword;
            }
        }

        private async Task<UiPackageFeed> CreateStandardFeedAsync(UiPackageFeed entity, Dictionary<string, string> settings)
        {
            entity.Id = Guid.NewGuid();
            // Set before SetFeedDefaults so that the authentication setting can still turn it off.
            entity.IsPublic = true; // standard feeds are always public

            SetFeedDefaults(entity, settings);

            // don't generate an API key for non-internal feeds because these will get updated by the applications settings
            if (!entity.IsExternal)
            {
                // The "n" format gives 32 hex digits with no hyphens, and a key set by
                // SetFeedDefaults is replaced for internal feeds.
                entity.ApiKey = Guid.NewGuid().ToString("n", CultureInfo.InvariantCulture);
            }
            
            return await Store.CreateAsync(entity);
        }

        /// <summary>
        /// This method couples the <see cref="UiPackageFeed"/> type to the <see cref="IFeed"/> types.
        /// </summary>
        private Task<IFeed> CreateFeedInstanceAsync(UiPackageFeed entity)
        {
            // Null input is passed through as a null feed, so callers that look up missing records
            // get null instead of an exception.
            if (entity == null)
            {
                return NullTask;
            }

            UiTenantCacheItem tenant = null;
            // Feeds without a TenantId belong to the host and get no tenant info; a tenant feed
            // whose tenant is missing from the cache or inactive throws.
            if (entity.TenantId is int tenantId)
            {
                tenant = (UiTenantCacheItem)_tenantCache.GetOrNull(tenantId);
                if (tenant?.IsActive != true)
                {
                    throw new InvalidOperationException($"Feed {entity.Id} has an inactive or deleted tenant ({entity.TenantId})");
                }
            }

            // Internal feeds are built synchronously, while external ones take the async path
            // because a basic-auth password must be unprotected.
            if (!entity.IsExternal)
            {
                IFeed feed = CreateInternalFeedInstance(entity, tenant);
                return Task.FromResult(feed);
            }

            return CreateExternalFeedInstanceAsync(entity, tenant);
        }

        private async Task<IFeed> CreateExternalFeedInstanceAsync(UiPackageFeed entity, UiTenantCacheItem tenant)
        {
            // An absent or empty URL throws, and a relative or malformed URL makes the Uri
            // constructor below throw.
            if (string.IsNullOrEmpty(entity.ExternalUrl))
            {
                throw new InvalidOperationException("Database entity missing Url for external feed");
            }

            var feedInfo = CreateFeedInfo<ExternalFeedInfo>(entity, tenant);

            feedInfo.Url = new Uri(entity.ExternalUrl, UriKind.Absolute);

            feedInfo.AuthenticationType = entity.AuthenticationType;
            // Only API key and basic authentication are accepted for external feeds; Windows
            // authentication and any other value throw.
            switch (entity.AuthenticationType)
            {
                case FeedAuthenticationType.ApiKey:
                    feedInfo.ApiKey = entity.ApiKey;
                    break;
                case FeedAuthenticationType.BasicAuthentication:
                    feedInfo.UserName = entity.BasicUserName;

                    feedInfo.EncryptedPassword = entity.BasicPassword;
                    // The feed info keeps both the stored encrypted password and the clear text,
                    // which is unprotected using the entity's tenant id.
                    feedInfo.ClearTextPassword = await _dataProtection.UnprotectAsync(entity.BasicPassword, entity.TenantId);
                    break;
                default:
                    throw new InvalidOperationException("Unsupported authentication type for external feeds: " + entity.AuthenticationType);
            }

            return _feedFactory.Create(feedInfo);
        }

        private IFeed CreateInternalFeedInstance(UiPackageFeed entity, UiTenantCacheItem tenant)
        {
            InternalFeedInfo feedInfo = CreateFeedInfo<InternalFeedInfo>(entity, tenant);

            // The storage key comes from the tenant cache item, so host feeds get a null key.
            feedInfo.StorageKey = tenant?.Key;
            feedInfo.IsPublic = entity.IsPublic;
            feedInfo.AllowPackageOverwrites = entity.AllowPackageOverwrites;
            feedInfo.AllowPackageDeletion = entity.AllowPackageDeletion;

            // The API key is passed on only for public internal feeds, and non-public ones get
            // none.
            if (entity.IsPublic)
            {
                feedInfo.ApiKey = entity.ApiKey;
            }

            return _feedFactory.Create(feedInfo);
        }

        private TFeedInfo CreateFeedInfo<TFeedInfo>(UiPackageFeed entity, UiTenantCacheItem tenant)
            where TFeedInfo : FeedInfo, new()
        {
            // Only the fields shared by internal and external feeds are filled here; Tenant stays
            // null for host feeds.
            TFeedInfo feedInfo = new TFeedInfo();
            feedInfo.Id = entity.Id;
            feedInfo.Name = entity.Name;
            feedInfo.Purpose = entity.Purpose;
            feedInfo.Tenant = tenant != null ? new TenantInfo(tenant.Id, tenant.TenancyName) : null;

            return feedInfo;
        }
    }
}
