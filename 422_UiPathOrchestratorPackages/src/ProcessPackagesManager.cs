/*
 * Process-package manager. It resolves the requested feed, or the default processes feed when no
 * id is given, and throws NotFound when neither exists. Downloads are allowed only from internal
 * feeds. Project metadata is saved on upload whenever the extractor finds it in the package.
 */
using System;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Resources.Enums;
using Abp.Domain.Uow;
using Abp.Events.Bus;

namespace UiPath.Orchestrator.Packages
{
    public class ProcessPackagesManager : PackagesManager, IProcessPackagesManager
    {
        private readonly IPackageMetadataExtractor _metadataExtractor;

        public ProcessPackagesManager(
            IAbpSession session,
            IAuditorProvider auditorProvider,
            IPackageMetadataExtractor metadataExtractor,
            IPackageMetadataManager packageMetadataManager,
            IPackageMetadataValidator packageMetadataValidator,
            IUnitOfWorkManager unitOfWorkManager,
            IFeedsManager feedsManager,
            IOrganizationUnitCache organizationUnitCache,
            IEventBus eventBus,
            IUiFeatureChecker featureChecker)
            : base(
                session,
                unitOfWorkManager,
                auditorProvider,
                feedsManager,
                packageMetadataManager,
                packageMetadataValidator,
                organizationUnitCache,
                eventBus,
                featureChecker)
        {
            // The metadata extractor is required; a null one fails at construction time, not on
            // the first upload.
            _metadataExtractor = metadataExtractor ?? throw new ArgumentNullException(nameof(metadataExtractor));
        }

        public override async Task ValidateDownloadPackageAsync(PackageKey packageKey, Guid? feedId)
        {
            var feed = await GetFeedOrDefaultAsync(feedId);

            // External feeds are rejected before the base existence check, so a missing package on
            // an external feed still reports NotSupportedByExternalFeed.
            if (!feed.IsInternal())
            {
                throw new LocalizedException(ErrorCode.NotSupportedByExternalFeed, nameof(Localization.Messages.NotSupportedByExternalFeeds));
            }

            await base.ValidateDownloadPackageAsync(packageKey, feedId);
        }

        public override async Task<IFeed> GetFeedOrDefaultAsync(Guid? feedId = null)
        {
            var feed = feedId.HasValue
                ? await FeedsManager.GetFeedAsync(feedId.Value)
                : await FeedsManager.GetDefaultProcessesFeedAsync();

            if (feed == null)
            {
                // The error names the requested feed id, or the standard processes feed name when
                // the default feed was asked for.
                var nameOrId = feedId.HasValue ? feedId.ToString() : StandardFeeds.Processes;
                throw new NotFoundException(ErrorCode.FeedNotFound, Core.Exceptions.LocalizableMessage.Create(nameof(Localization.Messages.FeedNotFound), nameOrId));
            }

            return feed;
        }

        protected override bool ShouldSaveMetadata(IPackageFile packageFile, out PackageProjectMetadata toSave)
        {
            // A package with no metadata the extractor can read gives null and false. The upload
            // then skips validation and the metadata save, but still uploads and audits.
            toSave = _metadataExtractor.TryExtract(packageFile);

            return toSave != null;
        }
    }
}
