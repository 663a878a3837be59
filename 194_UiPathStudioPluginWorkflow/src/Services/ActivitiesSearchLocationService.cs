/*
 * Forwards search and execute requests to connected search locations. It exposes two call styles.
 * The task-based methods pick a location by id from the dictionary, falling back to the current
 * location. The methods returning AppDomainAwaitable always use the current location. The
 * streaming search pushes each batch of found results out through ResultsReceived instead of
 * returning them. Connect(ISearchLocation) or SetDefaultLocation must run before Id is read or the
 * awaitable methods can reach a location.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Runs inside the other application domain, forwarding searches to the connected location and
    /// raising results back through the event. The activities panel connects several locations by
    /// their ids; the default one is the one the other domain searches.
    /// </summary>
    internal class ActivitiesSearchLocationService : MarshalByRefServiceBase, IActivitiesSearchLocationService, IActivitiesSearchLocationProjectService
    {
        /// <summary>
        /// Set by the one-argument Connect and by SetDefaultLocation. It serves null location ids,
        /// results whose location is not in the dictionary, and every AppDomainAwaitable method.
        /// </summary>
        private ISearchLocation _currentSearchLocation;
        /// <summary>
        /// The concurrent dictionary lets connects and lookups run on different threads. Connecting
        /// again under the same id replaces the earlier location.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISearchLocation> _locationsById = new ConcurrentDictionary<string, ISearchLocation>();

        /// <summary>
        /// Raised once per batch added during the streaming search, with a null sender and the
        /// batch as an array.
        /// </summary>
        public event EventHandler<SearchResult[]> ResultsReceived;

        public string Id => _currentSearchLocation.Id;

        public bool CanResolve(SearchResult searchResult)
        {
            // Returns true only when the current location also implements the icon resolver and
            // accepts the result. With no current location, or one that is not a resolver, it
            // returns false.
            return (_currentSearchLocation as ISearchResultIconResolver)?.CanResolve(searchResult) ?? false;
        }

        public void Connect(ISearchLocation searchLocation)
        {
            _currentSearchLocation = searchLocation ?? throw new ArgumentNullException(nameof(searchLocation));
        }

        public void Connect(ISearchLocation searchLocation, string locationIdentifier)
        {
            // Both arguments are checked before the indexer writes, so a null for either throws
            // and leaves the dictionary unchanged.
            _locationsById[locationIdentifier ?? throw new ArgumentNullException(nameof(locationIdentifier))] = searchLocation ?? throw new ArgumentNullException(nameof(searchLocation));
        }

        public void SetDefaultLocation(ISearchLocation searchLocation) => Connect(searchLocation);

        /// <summary>The results of the location of that id (the default one for null; none for an unknown id).</summary>
        public async Task<SearchResult[]> GetSearchResults(SearchParameters searchParameters, CancellationToken token, string locationId = null)
        {
            var location = GetLocation(locationId);
            if (location == null)
            {
                return new SearchResult[0];
            }

            // The location fills the bag as it searches. ToArray takes the collected results once
            // the search has completed.
            var results = new NotifiableConcurrentBag<SearchResult>();
            await location.GetSearchResults(searchParameters, results, token);
            return results.ToArray();
        }

        /// <summary>Runs the result in the location it came from (the default one when it names none connected here).</summary>
        public async Task<bool> ExecuteResult(SearchResult searchResult, object context)
        {
            // A result whose location id was never connected here falls back to the current
            // location. If there is no current location either, the method returns false without
            // calling anything.
            var location = GetLocation(searchResult.LocationId) ?? _currentSearchLocation;
            return location != null && await location.ExecuteResult(searchResult.Id, context);
        }

        private ISearchLocation GetLocation(string locationId)
        {
            if (locationId == null)
            {
                return _currentSearchLocation;
            }

            // An unknown id yields null rather than the default location, so GetSearchResults
            // returns an empty array for it.
            return _locationsById.TryGetValue(locationId, out var location) ? location : null;
        }

        public AppDomainAwaitable<bool> ExecuteResult(SearchResultId searchResultId, object context)
        {
            // The awaitable completes with true once the location's execute call finishes. The
            // location's own bool is not passed back, and the awaitable's token is not handed on.
            return new AppDomainAwaitable<bool>(async ct =>
            {
                await _currentSearchLocation?.ExecuteResult(searchResultId, context);
                return true;
            });
        }

        public AppDomainAwaitable<bool> GetSearchResults(SearchParameters searchParameters)
        {
            // This method reports completion only. The results themselves travel through
            // ResultsReceived as they arrive. With no current location, it completes with true and
            // raises no events.
            return new AppDomainAwaitable<bool>(async ct =>
            {
                if (_currentSearchLocation != null)
                {
                    var currentResults = new NotifiableConcurrentBag<SearchResult>();
                    // The handler is attached before the search starts so that no batch added
                    // during it is missed. It is detached afterwards so the bag stops forwarding
                    // once the search is over.
                    currentResults.ItemsAdded += CurrentResults_ItemsAdded;
                    await _currentSearchLocation.GetSearchResults(searchParameters, currentResults, ct);
                    currentResults.ItemsAdded -= CurrentResults_ItemsAdded;
                }

                return true;
            });
        }

        private void CurrentResults_ItemsAdded(object sender, IReadOnlyCollection<SearchResult> e)
        {
            // Each added batch is copied into the array the event signature takes.
            ResultsReceived.SafeInvoke(null, e.ToArray());
        }
    }
}
