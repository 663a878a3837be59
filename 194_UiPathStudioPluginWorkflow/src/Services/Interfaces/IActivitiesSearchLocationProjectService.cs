/*
 * Contract that connects a search location under an identifier and sets a default location. It
 * gets search results for given parameters with cancellation, where locationId is optional and
 * null by default, and executes a chosen result with a context object.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivitiesSearchLocationProjectService
    {
        void Connect(ISearchLocation searchLocation, string locationIdentifier);

        void SetDefaultLocation(ISearchLocation searchLocation);

        Task<SearchResult[]> GetSearchResults(SearchParameters searchParameters, CancellationToken token,
            string locationId = null);

        Task<bool> ExecuteResult(SearchResult searchResult, object context);
    }
}
