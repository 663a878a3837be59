/*
 * Reads and writes per-feed package metadata records, keyed by package identifier and version,
 * together with their entry points and data variations. Reads first resolve a feed (the given one
 * or the default processes feed), then query non-deleted, untracked rows that match the key and
 * the feed id. Writes load the current record through GetAsync, which returns either the stored
 * record with its entry points or a new unsaved one. They then persist it through SaveAsync, which
 * inserts new records (in bulk when entry points exist) and updates existing ones.
 * SetPackageMetadataAsync also deletes stale entry points before saving and raises a
 * package-changed event after saving.
 */
using Abp.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Packages.EntryPoints;
using UiPath.Orchestrator.Resources.Enums;
using Abp.Events.Bus;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Exceptions;

namespace UiPath.Orchestrator.Packages.Metadata
{
    public class PackageMetadataManager : EntityManager<UiPackageMetadata>, IPackageMetadataManager
    {
        private readonly IUiPathRepository<UiPackageEntryPoint> _entryPointsRepo;
        private readonly IUiPathRepository<UiPackageEntryPointDataVariation> _entryPointDataVariationRepo;
        private readonly IFeedsManager _feedsManager;

        public IEventBus EventBus { get; set; }

        public PackageMetadataManager(
            IFeedsManager feedsManager,
            IPackageMetadataRepository mainRepo,
            IUiPathRepository<UiPackageEntryPoint> entryPointsRepo,
            IUiPathRepository<UiPackageEntryPointDataVariation> entryPointDataVariationRepo)
            : base(mainRepo)
        {
            _entryPointsRepo = entryPointsRepo;
            _entryPointDataVariationRepo = entryPointDataVariationRepo;
            _feedsManager = feedsManager;

            // Defaults to the no-op bus so that AddEvents can trigger events even when no bus has
            // been assigned to the property.
            EventBus = NullEventBus.Instance;
        }

        /// <summary>
        /// A null feedId selects the default processes feed; any other value looks the feed up by
        /// id.
        /// </summary>
        public async Task<IFeed> GetFeedOrDefaultAsync(Guid? feedId = null) =>
            feedId.HasValue
            ? await _feedsManager.GetFeedAsync(feedId.Value)
            : await _feedsManager.GetDefaultProcessesFeedAsync();

        public async Task<Dictionary<PackageKey, UiPackageMetadata>> GetPackageMetadataAsync(
            Guid? feedId,
            IEnumerable<PackageKey> keys,
            string[] include = null)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);

            // The query below builds "Identifier:Version" from the columns, so a key matches only
            // when its ToString yields that same colon-joined form.
            var plainKeys = keys.Select(x => x.ToString());

            return await FindAll(include, asNoTracking: true)
                .Where(x => x.IsDeleted == false)
                .Where(x => plainKeys.Contains(x.Identifier + ":" + x.Version))
                .Where(x => x.FeedId == feed.FeedInfo.Id)
                .ToDictionaryAsync(x => x.ToPackageKey());
        }

        /// <summary>
        /// Returns null when no row matches the key in the resolved feed.
        /// </summary>
        public async Task<UiPackageMetadata> GetPackageMetadataAsync(Guid? feedId, PackageKey key)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            return await FindAll(asNoTracking: true)
                .Where(x => x.IsDeleted == false)
                .Where(x => x.Identifier == key.Id)
                .Where(x => x.Version == key.Version)
                .Where(x => x.FeedId == feed.FeedInfo.Id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Always reads from the default processes feed, because a null feed id is passed.
        /// </summary>
        public async Task<ArgumentMetadata> GetArgumentsAsync(PackageKey key) =>
            (await GetPackageMetadataAsync(null, key)).ToArguments();

        public async Task SetArgumentsAsync(
            PackageKey key,
            ArgumentMetadata argumentsMetadata,
            bool overwrite)
        {
            var f = await GetFeedOrDefaultAsync();
            // GetAsync returns an unsaved instance when nothing is stored, so IsNew separates a
            // first write from a replacement.
            var m = await GetAsync(f.FeedInfo.Id, key);

            // Stored arguments are replaced only when overwrite is true; otherwise a conflict is
            // raised and nothing is saved.
            if (!m.IsNew() && !overwrite)
            {
                throw new BusinessConflictException(ErrorCode.PackageArgumentsAlreadyExists, "ArgumentMetadataAlreadyExists");
            }

            await SaveAsync(argumentsMetadata.ToUiPackageMetadata(m));
        }

        public async Task SetPackageMetadataAsync(
            Guid feedId,
            Package package,
            PackageProjectMetadata projectMetadata)
        {
            // Null project metadata is a no-op: nothing is saved and no event is raised.
            if (projectMetadata is null)
            {
                return;
            }

            var metadata = await GetAsync(feedId, package.PackageKey);

            // Merges the project metadata into the loaded entity and reports which of its entry
            // points no longer belong to it.
            var (metadataUpdated, entryPointsToDelete) = projectMetadata.ToUiPackageMetadata(metadata);

            metadataUpdated.FeedId = feedId;

            // Only an existing record can have persisted entry points, so deletion is skipped for
            // new records and for empty lists.
            if (!metadata.IsNew() && !entryPointsToDelete.IsNullOrEmpty())
            {
                await _entryPointsRepo.BulkDeleteAsync(entryPointsToDelete);
            }

            // The saved entity is kept because its Id, generated on insert, is passed on in the
            // event.
            metadataUpdated = await SaveAsync(metadataUpdated);

            // Fired after the save so that handlers receive the stored Id.
            await AddEvents(metadataUpdated, package);
        }

        public async Task<UiPackageMetadata> SaveAsync(UiPackageMetadata metadata)
        {
            // New records without entry points take the plain create path; new records with entry
            // points use the bulk path.
            if (metadata.IsNew())
            {
                return metadata.EntryPoints.IsNullOrEmpty()
                    ? await CreateAsync(metadata)
                    : await CreateBulkAsync(metadata);
            }

            // Existing records go through the repository update, not through the bulk entry point
            // insert.
            return await MainRepo.UpdateAsync(metadata);
        }

        /// <summary>
        /// Saves package metadata including its entry points
        /// by using bulk operations
        /// </summary>
        /// <param name="metadata">the metadata object to persist</param>
        /// <returns>the given metadata object</returns>
        public async Task<UiPackageMetadata> CreateBulkAsync(UiPackageMetadata metadata)
        {
            // The entry points are copied out first, because the collection is emptied below
            // before the parent is inserted.
            var bulkInsertEntryPoints = new List<UiPackageEntryPoint>(metadata.EntryPoints.Count);
            foreach (var p in metadata.EntryPoints)
            {
                bulkInsertEntryPoints.Add(p);
            }

            // True exactly when at least one entry point was given.
            metadata.SupportsMultipleEntryPoints = metadata.EntryPoints.Count > 0;
            metadata.EntryPoints = new List<UiPackageEntryPoint>(); // avoid inserting the entry points in EF

            // The parent must be inserted first, since every entry point needs its generated Id as
            // PackageMetadataId.
            metadata.Id = await MainRepo.InsertAndGetIdAsync(metadata);

            metadata.EntryPoints = await BulkCreateEntryPoints(metadata, bulkInsertEntryPoints);

            return metadata;
        }

        public async Task<ProjectType?> GetProjectTypeAsync(IFeed feed, string packageIdentifier)
        {
            // The project type comes from the feed's latest version; the result is null when the
            // feed has no such package or no metadata row exists for that version.
            var latestPackage = await feed.Packages.GetLatestAsync(packageIdentifier, UiCancellationTokenProvider.Current);
            if (latestPackage is null)
            {
                return null;
            }

            return await FindAll(asNoTracking: true)
                .Where(x => x.IsDeleted == false)
                .Where(x => x.Identifier == latestPackage.Id)
                .Where(x => x.Version == latestPackage.Version)
                .Where(x => x.FeedId == feed.FeedInfo.Id)
                .Select(x => x.ProjectType)
                .FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<UiPackageMetadata>> GetAllVersionsAsync(IFeed feed, string packageIdentifier)
        {
            // Both null paging arguments are passed, requesting every version the feed holds.
            var packageVersions = await feed.Packages.GetVersionsAsync(
                packageIdentifier,
                top: null,
                skip: null,
                cancellationToken: UiCancellationTokenProvider.Current);

            var persistedPackages = await FindAll(asNoTracking: true)
                .Where(x => x.IsDeleted == false)
                .Where(x => x.Identifier == packageIdentifier)
                .Where(x => x.FeedId == feed.FeedInfo.Id)
                .ToListAsync();

            // The join drops feed versions that have no metadata row and keeps the feed's version
            // order, because Join preserves the order of the outer sequence.
            return packageVersions.Join(
                persistedPackages,
                p => p.Version,
                m => m.Version,
                (_, m) => m);
        }

        private async Task<UiPackageMetadata> GetAsync(Guid feedId, PackageKey key)
        {
            // Entry points are included so that SetPackageMetadataAsync can merge into them and
            // compute deletions.
            var metadata = await GetInstanceAsync(
                x => x.IsDeleted == false &&
                     x.Identifier == key.Id &&
                     x.Version == key.Version &&
                     x.FeedId == feedId,
                new[] { "EntryPoints" },
                false);
            if (metadata != null)
            {
                return metadata;
            }

            // When nothing is stored, the result is an unsaved instance with only identifier and
            // version set, which callers detect with IsNew.
            return new UiPackageMetadata
            {
                Identifier = key.Id,
                Version = key.Version,
            };
        }

        private async Task AddEvents(UiPackageMetadata metadata, Package package)
        {
            var eventData = new PackageChangedEventData(
                metadata.Id,
                metadata.TenantId,
                metadata.FeedId,
                metadata.Identifier,
                metadata.Version,
                metadata.ProjectType,
                package);
            await EventBus.TriggerAsync(eventData);
        }

        private async Task<List<UiPackageEntryPoint>> BulkCreateEntryPoints(
            UiPackageMetadata metadata,
            List<UiPackageEntryPoint> entryPoints)
        {
            // make sure all entry points have the ids in order to bulk insert the data variation as well
            var variationPerEntryPoint = new Dictionary<Guid, UiPackageEntryPointDataVariation>();
            // Each entry point is linked to the parent and its creator. Its variation is detached
            // and remembered by UniqueId, so the first bulk insert writes entry points only. A
            // repeated UniqueId makes Add throw.
            foreach (var p in entryPoints)
            {
                p.PackageMetadataId = metadata.Id;
                p.CreatorUserId = metadata.CreatorUserId;

                if (p.DataVariation != null)
                {
                    variationPerEntryPoint.Add(p.UniqueId, p.DataVariation);
                    p.DataVariation = null;
                }
            }

            // The returned entry points carry the generated Ids that the variations are matched
            // against below.
            var persistedEntryPoints = await _entryPointsRepo.BulkInsertAsync(entryPoints,
                BulkInsertOperationOptions.AutoIdNonAudited);

            // now we have ids for the entry points so for the variations we can bulk insert

            if (variationPerEntryPoint.Count > 0)
            {
                // match the generated ids of the entry points with the variations
                var entryPointWVariation = new Dictionary<long, UiPackageEntryPoint>();
                foreach (var ep in persistedEntryPoints)
                {
                    // UniqueId is the only link known before the insert. For example, an entry
                    // point with UniqueId U that receives Id 42 gives its variation Id 42.
                    if (variationPerEntryPoint.TryGetValue(ep.UniqueId, out var currVariation))
                    {
                        entryPointWVariation.Add(ep.Id, ep);

                        currVariation.Id = ep.Id; // make sure the variation's id is always the same with the entry point's in order to bulk insert
                        currVariation.CreatorUserId = ep.CreatorUserId;
                    }
                }

                // bulk insert them
                var persistedVariations = await _entryPointDataVariationRepo.BulkInsertAsync(
                    variationPerEntryPoint.Values,
                    BulkInsertOperationOptions.ExplicitValuesNonAudited);

                // reconstruct the object graph
                foreach (var p in persistedVariations)
                {
                    // This lookup works because each variation's Id was set to its entry point's
                    // Id above.
                    entryPointWVariation[p.Id].DataVariation = p;
                }

                // The bulk-inserted variations are attached so the context treats them as already
                // persisted.
                _entryPointDataVariationRepo.AttachToCurrentContext(persistedVariations);
            }

            // Attaching the entry points lets the context see them under the returned metadata.
            _entryPointsRepo.AttachToCurrentContext(persistedEntryPoints);
            return persistedEntryPoints.ToList();
        }
    }
}
