/*
 * Abstract base for package operations that run against one feed. Each public method resolves a
 * feed through GetFeedOrDefaultAsync, which the subclasses supply, then delegates to
 * feed.Packages, mostly passing the ambient UI cancellation token. UploadPackageAsync validates
 * metadata first. Inside a new unit of work it then uploads, raises an upload event, stores
 * metadata and writes an audit entry. If any step after the upload fails, it deletes the uploaded
 * package from the feed. ShouldSaveMetadata in the subclass decides whether metadata is checked
 * and stored at all.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Transactions;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Packages
{
    public abstract class PackagesManager : IPackagesManager, IDomainService, ITransientDependency
    {
        private readonly IUiFeatureChecker _featureChecker;
        private readonly IOrganizationUnitCache _organizationUnitCache;

        protected PackagesManager(
            IAbpSession abpSession,
            IUnitOfWorkManager uowManager,
            IAuditorProvider auditorProvider,
            IFeedsManager feedsManager,
            IPackageMetadataManager packageMetadataManager,
            IPackageMetadataValidator packageMetadataValidator,
            IOrganizationUnitCache organizationUnitCache,
            IEventBus eventBus,
            IUiFeatureChecker featureChecker)
        {
            AuditorProvider = auditorProvider;
            AbpSession = abpSession;
            UnitOfWorkManager = uowManager;
            FeedsManager = feedsManager;
            PackageMetadataManager = packageMetadataManager;
            PackageMetadataValidator = packageMetadataValidator;
            EventBus = eventBus;
            _organizationUnitCache = organizationUnitCache;
            _featureChecker = featureChecker;
        }

        public IAbpSession AbpSession { get; }
        public IUnitOfWorkManager UnitOfWorkManager { get; }
        public IAuditorProvider AuditorProvider { get; }
        public IFeedsManager FeedsManager { get; }
        public IPackageMetadataManager PackageMetadataManager { get; }
        public IPackageMetadataValidator PackageMetadataValidator { get; }
        protected IEventBus EventBus { get; set; }

        public async Task<PackageCollection> FindAllAsync(PackageQueryFilter filter, Guid? feedId)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            return await feed.Packages.GetAllAsync(filter, UiCancellationTokenProvider.Current);
        }

        public async Task<PackageCollection> GetVersionsAsync(string packageId, Guid? feedId, int? take = null, int? skip = null)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            return await feed.Packages.GetVersionsAsync(packageId, take, skip, UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// Extraction always resolves the default feed, even when the stream will later be uploaded
        /// to another feed.
        /// </summary>
        public async Task<IPackageFile> ExtractAsync(Stream stream)
        {
            var feed = await GetFeedOrDefaultAsync();
            return await feed.Packages.ExtractAsync(stream, UiCancellationTokenProvider.Current);
        }

        public async Task<PackageKey> GetLatestVersionAsync(PackageKey key, Guid? feedId)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            return await feed.Packages.GetLatestAsync(key.Id, UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// Looks up the package on the default feed only; there is no feed id parameter.
        /// </summary>
        public async Task<Package> GetPackageAsync(PackageKey packageKey)
        {
            var feed = await GetFeedOrDefaultAsync();
            return await feed.Packages.GetAsync(packageKey, UiCancellationTokenProvider.Current);
        }

        public async Task<bool> ExistsAsync(PackageKey processKey, Guid? feedId = null)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            return await feed.Packages.ExistsAsync(processKey, UiCancellationTokenProvider.Current);
        }

        public async Task DeletePackageAsync(PackageKey packageKey, Guid? feedId)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            await feed.Packages.DeleteAsync(packageKey, UiCancellationTokenProvider.Current);
            // The audit entry is written after the delete, so a failing audit write surfaces an
            // error even though the package is already gone.
            await AddToAuditAsync(AuditAction.Delete, packageKey, feedId);
        }

        public async Task DownloadPackageAsync(PackageKey packageKey, Guid? feedId, Stream output)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            await feed.Packages.DownloadAsync(packageKey, output, UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// Virtual so that a subclass can add its own feed checks before this existence check.
        /// </summary>
        public virtual async Task ValidateDownloadPackageAsync(PackageKey packageKey, Guid? feedId)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);

            if (!await feed.Packages.ExistsAsync(packageKey, UiCancellationTokenProvider.Current))
            {
                throw new BadRequestException(ErrorCode.PackageNotFound, nameof(Localization.Messages.PackageNotFound));
            }
        }

        public async Task<PackageKey> UploadPackageAsync(Stream input, Guid? feedId)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);
            var packageFile = await ExtractAsync(input);

            // When this returns true, pkgPrjMetadata must be non-null, because its ProjectType and
            // EntryPoints are read below.
            var shouldSaveMetadata = ShouldSaveMetadata(packageFile, out var pkgPrjMetadata);
            if (shouldSaveMetadata)
            {
                // Validation runs before the unit of work starts, so a failure here throws with
                // nothing uploaded and nothing to undo.
                await PackageMetadataValidator.EnsureSameProjectTypeAsync(feed, packageFile.Key.Id, pkgPrjMetadata.ProjectType);

                // Entry-point uniqueness across packages is checked only for test automation
                // projects, and only when the application feature flag is on.
                if (pkgPrjMetadata.ProjectType.IsTestAutomation()
                    && _featureChecker.IsApplicationFeatureEnabled("EnforceEntryPointUniqueIdAcrossPackages.Enabled")
                    )
                {
                    await PackageMetadataValidator.EnsureCrossPackageEntryPointsUniquenessAsync(feed.FeedInfo.Id, packageFile.Key.Id, pkgPrjMetadata.EntryPoints);
                }
            }

            // RequiresNew gives the event handlers, the metadata write and the audit their own
            // transaction, separate from any caller's unit of work. The upload runs before the try
            // block, so if the upload itself throws, no delete is attempted.
            using var uow = UnitOfWorkManager.Begin(TransactionScopeOption.RequiresNew);
            // CancellationToken.None means the ambient UI token cannot cancel the upload part-way.
            var package = await feed.Packages.UploadAsync(packageFile, System.Threading.CancellationToken.None);
            try
            {
                // A null package skips the event, but the metadata save and the audit still run.
                if (package != null)
                {
                    await EventBus.TriggerAsync(new PackageUploadedEventData(feed.FeedInfo, package));
                }

                if (shouldSaveMetadata)
                {
                    await PackageMetadataManager.SetPackageMetadataAsync(feed.FeedInfo.Id, package, pkgPrjMetadata);
                }
                await AddToAuditAsync(AuditAction.Create, packageFile.Key, feedId);
                await uow.CompleteAsync();
            }
            catch
            {
                // The feed upload is not part of the database transaction, so on any failure the
                // package is removed from the feed here. The unit of work is disposed without
                // completion, and the original exception is rethrown.
                await feed.Packages.DeleteAsync(packageFile.Key);
                throw;
            }

            return packageFile.Key;
        }

        protected async Task UploadAsync(IPackageFile packageFile)
        {
            var feed = await GetFeedOrDefaultAsync();
            await feed.Packages.UploadAsync(packageFile, UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// Does nothing when there is no auditor provider. It records the key and the feed's
        /// identity. Folder-hierarchy and personal-workspace feeds also record the folder path.
        /// Personal-workspace feeds add IsExplored, which is true when the current user is not the
        /// folder's owner.
        /// </summary>
        protected async Task AddToAuditAsync(AuditAction action, PackageKey packageKey, Guid? feedId)
        {
            if (AuditorProvider == null)
            {
                return;
            }

            var feed = await GetFeedOrDefaultAsync(feedId);
            var values = new Dictionary<string, object>
            {
                { nameof(packageKey.Id), packageKey.Id },
                { nameof(packageKey.Version), packageKey.Version },
                { "FeedId", feed.FeedInfo.Id },
                { "FeedName", feed.FeedInfo.Name },
                { "FeedPurpose", feed.FeedInfo.Purpose.ToString() },
            };

            if (feed.FeedInfo.IsFolderHierarchyFeed() || feed.FeedInfo.IsPersonalWorkspaceFeed())
            {
                // The code needs the feed to map to a folder; a null folder id makes .Value throw
                // InvalidOperationException.
                var folderId = await FeedsManager.GetFolderIdByFeedAsync(feed.FeedInfo.Id, AbpSession.GetUserId());
                var folder = await _organizationUnitCache.GetAsync(folderId.Value);

                values.Add("FolderPath", folder.FullyQualifiedName);

                if (feed.FeedInfo.IsPersonalWorkspaceFeed())
                {
                    values.Add("IsExplored", folder.OwnerId != AbpSession.GetUserId());
                }
            }

            var auditEntry = new AuditorEntry
            {
                EntityName = nameof(PackageKey),
                Action = action,
                Values = values
            };

            // The display name is set to the package id before the entry is inserted into the
            // current audit scope.
            AuditorProvider.SetCurrentDisplayName(packageKey.Id);

            AuditorProvider.Current.InsertEntry(auditEntry);
        }

        /// <summary>
        /// Each subclass decides which feed is the default and whether an explicit feedId is
        /// honored.
        /// </summary>
        public abstract Task<IFeed> GetFeedOrDefaultAsync(Guid? feedId = null);

        /// <summary>
        /// Return true with a non-null toSave to make UploadPackageAsync validate and store project
        /// metadata; return false to skip both.
        /// </summary>
        protected abstract bool ShouldSaveMetadata(IPackageFile packageFile, out PackageProjectMetadata toSave);
    }
}
