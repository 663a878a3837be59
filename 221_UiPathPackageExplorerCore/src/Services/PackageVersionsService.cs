using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// Asks the feed's search service (or the search over all feeds) for the package's versions and
    /// keeps the first record of each version.
    /// </summary>
    public sealed class PackageVersionsService : IPackageVersionsService
    {
        private readonly ISearchServiceIndex _searchServiceIndex;

        public PackageVersionsService(ISearchServiceIndex searchServiceIndex)
        {
            _searchServiceIndex = searchServiceIndex;
        }

        public async Task<IEnumerable<IPackageInfo>> SearchVersionsAsync(ISearchVersionsInfo searchParams, CancellationToken ct)
        {
            var versions = new List<IPackageInfo>();
            if (searchParams.Feed is IFeed feed)
            {
                versions.AddRange(await _searchServiceIndex.GetSearchService(feed)
                    .GetPackageVersionsAsync(searchParams.PackageId, searchParams.TargetFramework, searchParams.IsPrereleaseIncluded, ct) ?? Enumerable.Empty<IPackageInfo>());
            }
            else
            {
                await foreach (var feedVersions in _searchServiceIndex.GetAllDependenciesSearchService()
                    .GetPackageVersionsAsync(searchParams.PackageId, searchParams.TargetFramework, searchParams.IsPrereleaseIncluded, ct))
                {
                    versions.AddRange(feedVersions ?? Enumerable.Empty<IPackageInfo>());
                }
            }

            return versions.GroupBy(v => v.Version).Select(g => g.First()).ToList();
        }
    }
}
