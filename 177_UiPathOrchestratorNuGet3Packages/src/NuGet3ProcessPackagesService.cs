/*
 * Serves process package searches and version lists for a given feed by handing each query to a
 * PackageSearchHelper bound to that feed id. The base ProcessPackagesService keeps its other
 * duties. The constructor only forwards its dependencies, including the release, feed and
 * permission services, to the base. Unlike the library service, the feed id reaches the helper, so
 * the helper looks up the client of that feed. For null, the helper uses whatever feed the
 * packages manager returns.
 */
using System;
using System.Threading.Tasks;
using Abp.Authorization;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    public class NuGet3ProcessPackagesService : ProcessPackagesService
    {
        public NuGet3ProcessPackagesService(
            IProcessPackagesManager packagesManager,
            IPackageQueryFilterFactory queryFilterFactory,
            ReleasesManager releasesManager,
            IPackageMetadataManager packageMetadataManager,
            IPackageMetadataValidator packageMetadataValidator,
            IFeedsManager feedsManager,
            IPermissionChecker permissionChecker,
            IFeedPermissionChecker feedPermissionChecker)
            : base(packagesManager, queryFilterFactory, releasesManager, packageMetadataManager, packageMetadataValidator, feedsManager, permissionChecker, feedPermissionChecker)
        {
        }

        protected override async Task<QueryResult<ProcessDto>> FindAllInternalAsync(Guid? feedId, string searchTerm, IQueryOptions<ProcessDto, string> queryOptions)
        {
            // A new helper per call holds the feed id; from the client it resolves, the helper
            // chooses between raw-query mode and search mode.
            PackageSearchHelper<ProcessDto> searchHelper = new PackageSearchHelper<ProcessDto>(UnitOfWorkManager, PackagesManager, Mapper, feedId);
            return await searchHelper.FindAllAsync(searchTerm, queryOptions);
        }

        protected override async Task<QueryResult<ProcessDto>> GetPackageVersionsInternalAsync(Guid? feedId, string processId, IQueryOptions<ProcessDto, string> queryOptions)
        {
            PackageSearchHelper<ProcessDto> searchHelper = new PackageSearchHelper<ProcessDto>(UnitOfWorkManager, PackagesManager, Mapper, feedId);
            return await searchHelper.GetVersionsAsync(processId, queryOptions);
        }
    }
}
