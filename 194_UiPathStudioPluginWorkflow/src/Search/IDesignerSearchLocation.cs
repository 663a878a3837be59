using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.Search
{   
    /// <summary>
    /// Runs designer searches; results arrive later through the ResultsReceived event, not through
    /// the return value.
    /// </summary>
    public interface IDesignerSearchLocation : IStatefulService
    {
        /// <summary>
        /// Determines if an activity/ variable / argument in the workspace matches the search string.
        /// </summary>
        /// <param name="searchParameters">Contains the search string.</param>
        /// <param name="workflowIds">The workflow files found in the current workspace.</param>
        /// <returns>False if the given search parameters and workflow ids are invalid. 
        /// Otherwise, it returns True, the results are returned via the <see cref="ResultsReceived"/> event.
        /// </returns>
        AppDomainAwaitable<bool> GetSearchResults(SearchParameters searchParameters, string[] workflowIds, string projectRootPath);

        /// <summary>
        /// Searches only the active workflow and returns its results through the same event as a
        /// full search.
        /// </summary>
        AppDomainAwaitable<bool> GetActiveDesignerSearchResults(SearchParameters searchParameters, string activeWorkflowId, string projectRootPath);

        /// <summary>
        /// Ensures that the searchResult is executed in the designer, to which the element belongs.
        /// </summary>
        /// <param name="searchResultId">The searchResult which will be executed.</param>
        /// <returns>True if the searchResult was returned from a previous search and was successfully executed, otherwise false.</returns>
        AppDomainAwaitable<bool> ExecuteResult(SearchResultId searchResultId, ActivitySearchContext searchContext);

        /// <summary>
        /// Focuses a result found by an earlier search; the returned value reports whether focusing
        /// succeeded.
        /// </summary>
        AppDomainAwaitable<bool> FocusResult(DesignerLocalizedSearchResultId searchResultId);

        /// <summary>
        /// Provides the results of the search operation.
        /// </summary>
        event System.EventHandler<SearchResult[]> ResultsReceived;
    }
}
