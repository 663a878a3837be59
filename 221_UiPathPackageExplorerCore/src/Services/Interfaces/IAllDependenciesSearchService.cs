namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Looks packages up in every enabled feed.
    /// </summary>
    public interface IAllDependenciesSearchService : IPackageSearchService
    {
        /// <summary>
        /// The versions of a package that suit the target framework, one list per feed, each handed out
        /// as soon as its feed answers.
        /// </summary>
        IAsyncEnumerable<IEnumerable<IPackageInfo>> GetPackageVersionsAsync(string packageId, UiPath.Shared.TargetFramework? targetFramework, bool includePrerelease, CancellationToken ct = default);
    }
}
