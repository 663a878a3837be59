namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Hands out the search service of each feed.
    /// </summary>
    public interface ISearchServiceIndex
    {
        ISingleFeedSearchService GetSearchService(IFeed feed);

        IAllDependenciesSearchService GetAllDependenciesSearchService();
    }
}
