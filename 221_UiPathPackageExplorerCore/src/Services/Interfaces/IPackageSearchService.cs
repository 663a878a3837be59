using UiPath.Shared;

namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Looks packages up by id and version.
    /// </summary>
    public interface IPackageSearchService
    {
        /// <summary>
        /// The package version's record, or null when it can't be found.
        /// </summary>
        Task<IPackageInfo> GetPackageDetailsAsync(string packageId, TargetFramework? targetFramework, string version, CancellationToken ct);
    }
}
