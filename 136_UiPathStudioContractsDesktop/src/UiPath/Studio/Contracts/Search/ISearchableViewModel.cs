namespace UiPath.Studio.Contracts.Search
{
    /// <summary>
    /// A view model whose items can be filtered by a search text.
    /// </summary>
    public interface ISearchableViewModel
    {
        string SearchString { get; }

        void SearchFor(string searchString);
    }
}
