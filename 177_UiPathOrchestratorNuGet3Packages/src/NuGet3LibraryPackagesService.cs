/*
 * Serves library package listings and version lists by handing each query to a PackageSearchHelper
 * that works over a feed's NuGet client, in place of the base service's own behaviour. Each call
 * builds a fresh helper from the base class's unit-of-work manager, packages manager and mapper,
 * so no search state is kept between calls.
 */
using System;
using System.Threading.Tasks;
using Microsoft.OData;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    public class NuGet3LibraryPackagesService : LibraryPackagesService
    {
        public NuGet3LibraryPackagesService(
            ILibraryPackagesManager packagesManager,
            IPackageQueryFilterFactory queryFilterFactory,
            IPackageMetadataManager packageMetadataManager)
            : base(packagesManager, queryFilterFactory, packageMetadataManager)
        {
        }

        public override async Task<QueryResult<LibraryDto>> FindAllAsync(Guid? feedId, string searchTerm, IQueryOptions<LibraryDto, string> queryOptions)
        {
            // The helper is built without a feed id, so its feed lookup receives null whatever
            // feedId the caller passed.
            PackageSearchHelper<LibraryDto> searchHelper = new PackageSearchHelper<LibraryDto>(UnitOfWorkManager, PackagesManager, Mapper);
            return await searchHelper.FindAllAsync(searchTerm, queryOptions);
        }

        public override async Task<QueryResult<LibraryDto>> GetPackageVersionsAsync(Guid? feedId, string processId, IQueryOptions<LibraryDto, string> queryOptions)
        {
            PackageSearchHelper<LibraryDto> searchHelper = new PackageSearchHelper<LibraryDto>(UnitOfWorkManager, PackagesManager, Mapper);
            return await searchHelper.GetVersionsAsync(processId, queryOptions);
        }
    }
}
