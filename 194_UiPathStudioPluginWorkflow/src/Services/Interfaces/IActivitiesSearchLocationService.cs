/*
 * Search location for activities: Connect attaches an ISearchLocation, search and execute calls
 * yield bools through AppDomainAwaitable, results are raised by ResultsReceived, and CanResolve
 * tests a single result.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivitiesSearchLocationService
    {
        void Connect(ISearchLocation searchLocation);

        string Id { get; }

        AppDomainAwaitable<bool> GetSearchResults(SearchParameters searchParameters);
        
        AppDomainAwaitable<bool> ExecuteResult(SearchResultId searchResultId, object context);

        event System.EventHandler<SearchResult[]> ResultsReceived;

        bool CanResolve(SearchResult searchResult);
    }
}
