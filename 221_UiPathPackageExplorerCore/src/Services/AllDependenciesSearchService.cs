using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// Looks packages up in several feeds, in their order.
    /// </summary>
    public sealed class AllDependenciesSearchService : IAllDependenciesSearchService
    {
        private readonly IReadOnlyList<IPackageSearchService> _searchServices;

        public AllDependenciesSearchService(IReadOnlyList<IPackageSearchService> searchServices)
        {
            _searchServices = searchServices;
        }

        /// <summary>
        /// The record from the first feed that has the package version.
        /// </summary>
        public async Task<IPackageInfo> GetPackageDetailsAsync(string packageId, TargetFramework? targetFramework, string version, CancellationToken ct)
        {
            foreach (var searchService in _searchServices)
            {
                ct.ThrowIfCancellationRequested();
                var details = await searchService.GetPackageDetailsAsync(packageId, targetFramework, version, ct);
                if (details is not null)
                {
                    return details;
                }
            }

            return null;
        }

        public async IAsyncEnumerable<IEnumerable<IPackageInfo>> GetPackageVersionsAsync(string packageId, TargetFramework? targetFramework, bool includePrerelease,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
        {
            var searches = _searchServices.OfType<ISingleFeedSearchService>()
                .Select(searchService => searchService.GetPackageVersionsAsync(packageId, targetFramework, includePrerelease, ct));
            await foreach (var search in TaskEx.Interleaved(searches, ct))
            {
                yield return await search;
            }
        }
    }
}
