using System;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Runs inside the other application domain, forwarding searches to the connected location and
    /// raising results back through the event.
    /// </summary>
    internal class ActivitiesSearchLocationService : MarshalByRefServiceBase, IActivitiesSearchLocationService
    {
        private ISearchLocation _currentSearchLocation;

        public event EventHandler<SearchResult[]> ResultsReceived;

        /// <summary>
        /// Throws if read before Connect has been called.
        /// </summary>
        public string Id => _currentSearchLocation.Id;

        public bool CanResolve(SearchResult searchResult)
        {
            // Returns false when the location cannot resolve icons or no location is connected.
            return (_currentSearchLocation as ISearchResultIconResolver)?.CanResolve(searchResult) ?? false;
        }

        public void Connect(ISearchLocation searchLocation)
        {
            _currentSearchLocation = searchLocation ?? throw new ArgumentNullException(nameof(searchLocation));
        }

        public AppDomainAwaitable<bool> ExecuteResult(SearchResultId searchResultId, object context)
        {
            return new AppDomainAwaitable<bool>(async ct =>
            {
                // When no location is connected, the null-conditional yields a null task, and
                // awaiting it throws.
                await _currentSearchLocation?.ExecuteResult(searchResultId, context);
                return true;
            });
        }

        public AppDomainAwaitable<bool> GetSearchResults(SearchParameters searchParameters)
        {
            return new AppDomainAwaitable<bool>(async ct =>
            {
                if (_currentSearchLocation != null)
                {
                    var currentResults = new NotifiableConcurrentBag<SearchResult>();
                    // The handler is attached only for the duration of this search, so results
                    // from a finished search are not forwarded.
                    currentResults.ItemsAdded += CurrentResults_ItemsAdded;
                    await _currentSearchLocation.GetSearchResults(searchParameters, currentResults, ct);
                    currentResults.ItemsAdded -= CurrentResults_ItemsAdded;
                }

                return true;
            });
        }

        private void CurrentResults_ItemsAdded(object sender, IReadOnlyCollection<SearchResult> e)
        {
            // A null sender is passed; receivers see only the results array.
            ResultsReceived.SafeInvoke(null, e.ToArray());
        }
    }
}
