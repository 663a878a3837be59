using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// Serves the designer search (<see cref="IDesignerSearchLocation"/>) with its results gathered from
    /// the ResultsReceived events of the one search call.
    /// </summary>
    internal sealed class DesignerSearchLocationProjectService : IDesignerSearchLocationProjectService
    {
        private readonly IDesignerSearchLocation _searchLocation;

        public DesignerSearchLocationProjectService(IDesignerSearchLocation searchLocation)
        {
            _searchLocation = searchLocation;
        }

        public Task ClearState()
        {
            _searchLocation.ClearState();
            return Task.CompletedTask;
        }

        public async Task<JsonValue<SearchResult[]>> GetSearchResults(SearchParameters searchParameters, string workflowId, string projectRootPath, CancellationToken cancellationToken)
        {
            var results = new List<SearchResult>();
            EventHandler<SearchResult[]> onResults = (sender, e) =>
            {
                lock (results)
                {
                    results.AddRange(e);
                }
            };
            _searchLocation.ResultsReceived += onResults;
            try
            {
                using var job = _searchLocation.GetSearchResults(searchParameters, new[] { workflowId }, projectRootPath);
                using var awaitable = job.AsAwaitable();
                using var cancellation = cancellationToken.Register(() => job.Cancel());
                await awaitable;
            }
            finally
            {
                _searchLocation.ResultsReceived -= onResults;
            }

            lock (results)
            {
                return JsonValueFactory.Create(results.Select(ToPlainResult).ToArray());
            }
        }

        /// <summary>
        /// The result as a plain <see cref="SearchResult"/> that crosses the process boundary: a common
        /// scenario group keeps its scenarios as Children, without the scenario instances.
        /// </summary>
        private static SearchResult ToPlainResult(SearchResult result)
        {
            var children = (result as ScenarioInstanceSearchResult)?.Children;
            return new SearchResult(result.Id, result.Name, result.Description, result.Tags, result.LocationId, result.Weight)
            {
                Children = children?.Count > 0 ? children.Select(ToPlainResult).ToArray() : null
            };
        }
    }
}
