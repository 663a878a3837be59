/*
 * Search location and icon resolver that also adds the active designer's results to a notifiable
 * concurrent bag, and can be cancelled by token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Shared.Search
{
    public interface IDesignerSearchLocationProxy : ISearchLocation, ISearchResultIconResolver
    {
        Task GetActiveDesignerSearchResults(SearchParameters searchParameters, NotifiableConcurrentBag<SearchResult> results, CancellationToken ct);
    }
}
