namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Looks packages up in every enabled feed.
    /// </summary>
    public interface IAllDependenciesSearchService : IPackageSearchService
    {
    }
}
