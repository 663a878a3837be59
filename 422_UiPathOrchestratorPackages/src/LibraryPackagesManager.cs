/*
 * Binds every operation of the shared package manager to the default libraries feed and decides
 * whether uploads carry library project metadata. Each feed lookup from the base class goes
 * through GetFeedOrDefaultAsync here. ShouldSaveMetadata lets UploadPackageAsync validate and
 * store metadata only when the session has a tenant.
 */
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Packages
{
    public class LibraryPackagesManager : PackagesManager, ILibraryPackagesManager
    {
        public LibraryPackagesManager(
            IAuditorProvider auditorProvider,
            IAbpSession session,
            IUnitOfWorkManager unitOfWorkManager,
            IFeedsManager feedsManager,
            IPackageMetadataManager packageMetadataManager,
            IPackageMetadataValidator packageMetadataValidator,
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
        }

        /// <summary>
        /// The feedId argument is ignored, so every list, upload, delete and audit call in the base
        /// manager targets the default libraries feed, whatever id the caller passes.
        /// </summary>
        public override Task<IFeed> GetFeedOrDefaultAsync(System.Guid? feedId = null)
        {
            return FeedsManager.GetDefaultLibrariesFeedAsync();
        }

        protected override bool ShouldSaveMetadata(IPackageFile packageFile, out PackageProjectMetadata toSave)
        {
            // Without a tenant id no metadata object is produced, so an upload skips project-type
            // validation and the metadata write but still uploads and audits.
            if (!AbpSession.TenantId.HasValue)
            {
                toSave = null;
                return false;
            }

            toSave = PackageProjectMetadata.ProcessLibrary();
            return true;
        }
    }
}
