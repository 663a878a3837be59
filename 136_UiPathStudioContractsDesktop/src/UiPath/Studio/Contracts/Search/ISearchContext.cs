namespace UiPath.Studio.Contracts.Search
{
    /// <summary>
    /// Where a chosen search result is to act (such as the place in a workflow that an activity
    /// found by a search is added to); handed to the location that executes the result.
    /// </summary>
    public interface ISearchContext
    {
    }
}
