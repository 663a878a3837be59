/*
 * Offers activities found by the type cache service as search results, and inserts a chosen one
 * into the workflow through that service. Search runs only when the service is enabled, the text
 * is non-blank and not ".*", and the tags are exactly [Activity] or [Activity, CommonScenario].
 * Hits already present as toolbox nodes, matched by UniqueId, are dropped, as are hits from
 * excluded packages.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Orchestrator.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache
{
    internal sealed class ActivityTypeCacheSearchLocation : ActivitiesTreeSearchLocationBase
    {
        public const string LocationId = "ActivityTypeCacheLocation";

        private readonly ITypeCacheService _typeCacheService;

        public ActivityTypeCacheSearchLocation(ToolboxControlViewModel treeViewModel, ITypeCacheService typeCacheService, ITelemetryProvider telemetryProvider)
            : base(treeViewModel, telemetryProvider)
        {
            _typeCacheService = typeCacheService;
        }

        public override Task<bool> CanExecuteResult(SearchResult searchResult)
            => Task.FromResult(searchResult.LocationId == LocationId);

        public override async Task<bool> ExecuteResult(SearchResult searchResult, object context)
        {
            // Results of any other type return false without calling the service.
            if (searchResult is not DiscoveredActivitySearchResult discoveredActivitySearchResult)
            {
                return false;
            }

            await _typeCacheService.AddActivityInWorkflow(discoveredActivitySearchResult, context);
            return true;
        }

        public override async Task GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentQueue<SearchResult> results, CancellationToken ct)
        {
            if (!await _typeCacheService.IsEnabled())
                return;

            try
            {
                // && binds tighter than ||, so the tag list must equal one of the two sequences in
                // that order; [CommonScenario, Activity] returns nothing.
                if (string.IsNullOrWhiteSpace(searchParameters.SearchString) ||
                    searchParameters.SearchString == ".*" ||
                    !searchParameters.SearchTags.SequenceEqual(new [] {"Activity"}) &&
                    !searchParameters.SearchTags.SequenceEqual(new [] { "Activity", "CommonScenario" }))
                    return;

                var options = new CloudSearchOptions { SearchedText = searchParameters.SearchString };

                var activities = await _typeCacheService.GetActivitiesAsync(options, ct);

                activities = activities.Where(am => IsActivityModelMatchingSearchParameters(am, searchParameters));

                if (!activities.Any())
                    return;

                // Nodes without an ActivityModel map to an empty string instead of failing.
                var existingActivitiesGeneratedUniqueIds = GetAvailableNodes().Select(n => (n.Model as ActivityModel)?.UniqueId ?? string.Empty).ToHashSet();

                activities = activities.Where(m =>
                    !existingActivitiesGeneratedUniqueIds.Contains(m.UniqueId) &&
                    !_typeCacheService.ExcludedPackageIds.Contains(m.PackageName));

                if (!activities.Any())
                    return;

                var searchResults = activities.Select(a => DiscoveredActivitySearchResult.Create(a, LocationId));

                results.AddRange(searchResults);
            }
            catch (Exception e)
            {
                // Exceptions are traced and not rethrown, so the awaiting search completes
                // normally.
                e.Trace();
            }
        }
    }
}
