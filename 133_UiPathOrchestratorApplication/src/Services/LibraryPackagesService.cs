/*
 * Puts a shared-feed check in front of library package uploads and deletions, then hands off to
 * the generic package service. A tenant session whose default feed is the host libraries feed
 * counts as accessing the shared feed. Such tenants can never delete, and can upload only when the
 * setting manager allows publishing. Host sessions, which have no tenant id, pass both checks.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using UiPath.Orchestrator.Packages.Settings;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Application.Services
{
    public class LibraryPackagesService : PackagesService<LibraryDto>, ILibraryPackagesService
    {
        public LibraryPackagesService(
            ILibraryPackagesManager packagesManager,
            IPackageQueryFilterFactory queryFilterFactory,
            IPackageMetadataManager packageMetadataManager)
            : base(packagesManager, queryFilterFactory, packageMetadataManager)
        {
        }

        public override async Task DeletePackageAsync(System.Guid? feedId, string key)
        {
            if (await IsTenantAccessingSharedFeedAsync())
            {
                // Deletion is refused for shared-feed tenants whatever the publish setting says,
                // unlike uploads.
                throw new BadRequestException(ErrorCode.CannotUploadOnSharedFeed, "CannotDeletePackage");
            }

            await base.DeletePackageAsync(feedId, key);
        }

        public override async Task<PackageKey> UploadPackageAsync(System.Guid? feedId, string fileName, Stream fileStream)
        {
            if (!await CanPublishLibrariesAsync())
            {
                throw new BadRequestException(ErrorCode.CannotPublishToSharedFeed, "CannotPublishToSharedFeed");
            }

            return await base.UploadPackageAsync(feedId, fileName, fileStream);
        }

        /// <summary>
        /// The check runs once for the whole batch, so a refusal throws here instead of producing
        /// per-file error items in the base loop.
        /// </summary>
        public override async Task<IEnumerable<BulkItemDto<string>>> UploadPackagesAsync(System.Guid? feedId, IEnumerable<(string fileName, Stream fileStream)> files)
        {
            if (!await CanPublishLibrariesAsync())
            {
                throw new BadRequestException(ErrorCode.CannotPublishToSharedFeed, "CannotPublishToSharedFeed");
            }

            return await base.UploadPackagesAsync(feedId, files);
        }


        private async Task<bool> CanPublishLibrariesAsync()
        {
            // Short-circuits, so the publish setting is read only for shared-feed tenants.
            // Example: a shared-feed tenant with publishing allowed gives !true || true, which is
            // true.
            return !await IsTenantAccessingSharedFeedAsync() || await SettingManager.DoesAllowPublishAsync();
        }

        private async Task<bool> IsTenantAccessingSharedFeedAsync()
        {
            // The tenant check runs first, so host sessions skip the feed lookup. A null feed id
            // asks the manager for the default feed.
            return AbpSession.TenantId.HasValue && FeedExtensions.IsHostLibrariesFeed(
                (await PackagesManager.GetFeedOrDefaultAsync(null)).FeedInfo);
        }
    }
}
