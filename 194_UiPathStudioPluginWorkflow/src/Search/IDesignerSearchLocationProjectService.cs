using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// The designer search as the project process serves it: the results come back as the call's answer
    /// rather than through an event.
    /// </summary>
    public interface IDesignerSearchLocationProjectService
    {
        /// <summary>
        /// Forgets the results that earlier searches kept (such as the common scenarios to execute).
        /// </summary>
        Task ClearState();

        /// <summary>
        /// Searches the workflow and gives every result that the search reported.
        /// </summary>
        Task<JsonValue<SearchResult[]>> GetSearchResults(SearchParameters searchParameters, string workflowId, string projectRootPath, CancellationToken cancellationToken);
    }
}
