/*
 * Keeps a list of search locations and fans a search out to them. Search starts a query on each
 * location whose supported tags pass SearchUtils.ShouldSearch, all running at once and writing
 * into the shared result bag. ExecuteResult sends a chosen result back to the location whose Id
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Search;

using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.Services
{
    public sealed class SearchService : ISearchService
    {
        private readonly List<ISearchLocation> _searchLocations = new List<ISearchLocation>();

        public void AddLocation<TLocation>(TLocation location) where TLocation : ISearchLocation
        {
            // Duplicates are allowed; Remove below removes only the first matching entry.
            _searchLocations.Add(location);
        }

        public void RemoveLocation<TLocation>(TLocation location) where TLocation : ISearchLocation
        {
            _searchLocations.Remove(location);
        }

        public Task Search(
            SearchParameters searchParameters,
            NotifiableConcurrentBag<SearchResult> results,
            CancellationToken ct)
        {
            // A null or empty search string completes at once and adds no results.
            if (!string.IsNullOrEmpty(searchParameters.SearchString))
            {
                return Task.WhenAll(_searchLocations
                    .Where(sl => SearchUtils.ShouldSearch(searchParameters.SearchTags, sl.SupportedResultTags.ToArray()))
                    .Select(s => s.GetSearchResults(searchParameters, results, ct)).ToArray());
            }
            return Task.CompletedTask;
        }

        public IEnumerable<ISearchLocation> GetSearchLocations() => _searchLocations;

        public Task<bool> ExecuteResult(SearchResult searchResult, object context = null)
        {
            // First throws InvalidOperationException when no registered location has the result's
            // LocationId, for example after that location was removed.
            return _searchLocations.First(s => s.Id == searchResult.LocationId).ExecuteResult(searchResult.Id, context);
        }
    }
}
