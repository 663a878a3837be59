/*
 * Merges ordinary toolbox matches and recommended "common scenario" activities into one result
 * queue. When the "Activity" tag applies, matches are queued first, ordered by relevance and then
 * name, with duplicates dropped by type name and assembly-qualified name. When the
 * "CommonScenario" tag applies, recommendations are fetched on a thread-pool task and cached until
 * ClearState. They are queued only for an empty or ".*" search. Any queued business result that
 * matches a recommended node is then stamped with the recommendation's analytics name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Search;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    internal sealed class BusinessToolboxSearchLocation : ActivitiesToolWindowTreeSearchLocation, IStatefulService
    {
        /// <summary>
        /// ".*" means show everything: it counts as an empty search for recommendations, and it
        /// also excludes discovered nodes from the ordinary search.
        /// </summary>
        private const string ShowAllItemsSearchString = ".*";

        /// <summary>
        /// Static, so every instance of this class shares it; it holds the (type name,
        /// assembly-qualified name) pairs already queued during the current search.
        /// </summary>
        private static readonly HashSet<ActivitySearchInfo> _uniqueResults = new HashSet<ActivitySearchInfo>();
        private readonly IActivityRecommendationService _activityRecommendationService;

        /// <summary>
        /// Null until the first recommendation lookup; ClearState sets it back to null so the next
        /// search asks the service again.
        /// </summary>
        private IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> _cachedRecommendedActivities;
        private string _cachedRecommendedActivitiesAnalyticsName;
        private readonly IEnumerable<string> _recommendedActivitiesTags = new[] { "Activity", "CommonScenario" };

        public override string LocationId => "BusinessActivitiesToolWindowLocation";

        public BusinessToolboxSearchLocation(ToolboxControlViewModel viewModel, IDesignerRepository designerRepository, IActivityRecommendationService activityRecommendationService, ITelemetryProvider telemetryProvider)
            : base(viewModel, designerRepository, telemetryProvider)
        {
            _activityRecommendationService = activityRecommendationService;
        }

        public override async Task GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentQueue<SearchResult> results, CancellationToken ct)
        {
            // Reset first so pairs from a previous search don't suppress this search's results.
            _uniqueResults.Clear();
            if (SearchUtils.ShouldSearch(searchParameters.SearchTags, new[] { "Activity" }))
            {
                foreach (var searchResult in GetSearchResults(searchParameters))
                {
                    AddResult(searchResult, results);
                }
            }

            if (SearchUtils.ShouldSearch(searchParameters.SearchTags, new[] { "CommonScenario" }))
            {
                // After the first call this returns the cached nodes and name without awaiting the
                // service.
                var (matchingCommonActivityNodes, analyticsFriendlyName) = await Task.Run(async () =>
                {
                    return await GetMatchingCommonActivities(searchParameters.SearchResultContext as ActivitySearchContext, ct);
                });

                if (IsSearchStringEmpty(searchParameters.SearchString))
                {
                    // Queued in reverse order, e.g. recommendations [A, B, C] are added as C, B,
                    // A.
                    foreach (var node in matchingCommonActivityNodes.Reverse())
                    {
                        AddCommonActivity(node, results, analyticsFriendlyName);
                    }
                }

                // mark in telemetry common activities added from search results
                if (matchingCommonActivityNodes.Any())
                {
                    // Both ClassName and SearchClassName must equal the node's values, so a result
                    // with the same type name but a different class keeps its own analytics name.
                    foreach (var sr in results)
                    {
                        if (sr.Id is BusinessActivitySearchResultId businessActivity && matchingCommonActivityNodes.Any(ma => ma.Model is ActivityModel activityModel && activityModel.ClassName == businessActivity.ClassName && activityModel.SearchClassName == businessActivity.ActivityTypeName))
                        {
                            businessActivity.AnalyticsFriendlyName = analyticsFriendlyName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a business result whose Id is the node's tree index, tagged Activity and
        /// CommonScenario, with an empty second text. It records the pair in the shared set without
        /// checking whether the pair is already there.
        /// </summary>
        private void AddCommonActivity(ITreeNodeViewModel<ToolboxItemModel> node, NotifiableConcurrentQueue<SearchResult> results, string analyticsFriendlyName)
        {
            var activityModel = node.Model as ActivityModel;
            var searchResult = new SearchResult(
                new BusinessActivitySearchResultId
                {
                    Id = node.Index.ToString(),
                    ActivityTypeName = activityModel.SearchClassName,
                    ActivityAssemblyQualifiedName = activityModel.Type?.AssemblyQualifiedName,
                    ClassName = activityModel.ClassName,
                    AnalyticsFriendlyName = analyticsFriendlyName
                },
                activityModel.Name,
                string.Empty,
                _recommendedActivitiesTags.ToArray(),
                LocationId);
            var id = searchResult.Id as ActivitySearchResultId;
            _uniqueResults.Add(new ActivitySearchInfo(id.ActivityTypeName, id.ActivityAssemblyQualifiedName));
            results.Add(searchResult);
        }

        /// <summary>
        /// Keeps only the first result per pair, e.g. two tree nodes for the same type and assembly
        /// yield one queued result.
        /// </summary>
        private void AddResult(SearchResult searchResult, NotifiableConcurrentQueue<SearchResult> results)
        {
            var id = searchResult.Id as ActivitySearchResultId;
            if (_uniqueResults.Contains(new ActivitySearchInfo(id.ActivityTypeName, id.ActivityAssemblyQualifiedName)))
            {
                return;
            }

            _uniqueResults.Add(new ActivitySearchInfo(id.ActivityTypeName, id.ActivityAssemblyQualifiedName));
            results.Add(searchResult);
        }

        /// <summary>
        /// True for null, empty or ".*"; a whitespace-only string counts as non-empty here.
        /// </summary>
        private bool IsSearchStringEmpty(string searchString)
            => string.IsNullOrEmpty(searchString) || searchString == ShowAllItemsSearchString;

        /// <summary>
        /// Each recommended name is matched first with FindExactMatch, then with the first
        /// non-discovered activity node whose non-blank SearchClassName is a suffix of the name.
        /// For example, "X.Y.Click" falls back to a node with SearchClassName "Click". Names with
        /// no match are dropped.
        /// </summary>
        private async Task<Tuple<IEnumerable<ITreeNodeViewModel<ToolboxItemModel>>, string>> GetMatchingCommonActivities(ActivitySearchContext searchContext, CancellationToken ct)
        {
            // use cached recommended activities when available
            string analyticsFriendlyName = string.Empty;
            if (_cachedRecommendedActivities != null)
            {
                analyticsFriendlyName = _cachedRecommendedActivitiesAnalyticsName;
                return Tuple.Create(_cachedRecommendedActivities, analyticsFriendlyName);
            }

            var activityNodes = GetActivityNodes(includeDiscoveredNodes: false);
            // An empty list is cached too, so with no activity nodes the service isn't asked again
            // until ClearState.
            if (activityNodes.Any())
            {
                // The first designer is passed as owner; it is null when there are no designers or
                // the first isn't an IDesignerOwner.
                var owner = _designerRepository.GetAllDesigners().FirstOrDefault() as IDesignerOwner;
                var recommendation = await _activityRecommendationService.GetRecommendation(searchContext?.Location, owner, ct);
                analyticsFriendlyName = recommendation.Item2;
                _cachedRecommendedActivities = recommendation.Item1
                    .Select(an => FindExactMatch(activityNodes, an) ?? activityNodes.FirstOrDefault(m => !string.IsNullOrWhiteSpace(((ActivityModel)m.Model).SearchClassName) && an.EndsWith(((ActivityModel)m.Model).SearchClassName)))
                    .Where(m => m != null)
                    .ToArray();
            }
            else
            {
                _cachedRecommendedActivities = Enumerable.Empty<ITreeNodeViewModel<ToolboxItemModel>>();
            }

            // cache recommendations for analytics purposes
            _cachedRecommendedActivitiesAnalyticsName = analyticsFriendlyName;

            return Tuple.Create(_cachedRecommendedActivities, analyticsFriendlyName);
        }

        private IEnumerable<SearchResult> GetSearchResults(SearchParameters searchParameters)
        {
            var activityTreeNodes = GetActivityNodes(searchParameters.SearchString != ShowAllItemsSearchString);
            return GetResults(searchParameters, activityTreeNodes, CancellationToken.None)
                .OrderByDescending(sr => sr.Relevance)
                .ThenBy(sr => sr.Name);
        }

        /// <summary>
        /// Flattens the children of every top-level tree item to distinct activity nodes. A
        /// top-level DiscoveredNodeViewModel and everything under it are skipped when
        /// includeDiscoveredNodes is false.
        /// </summary>
        private IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> GetActivityNodes(bool includeDiscoveredNodes)
        {
            var allNodeItems = _treeViewModel.TreeItems.AsEnumerable();
            if (!includeDiscoveredNodes)
            {
                allNodeItems = allNodeItems.Where(n => !(n is DiscoveredNodeViewModel));
            }

            return allNodeItems
                .SelectMany(x => x.GetAllChildren())
                .Where(x => x.Model is ActivityModel)
                .Distinct();
        }

        /// <summary>
        /// Drops only the cached recommendations and their analytics name; the shared dedup set is
        /// cleared at the start of each search instead.
        /// </summary>
        public Task ClearState()
        {
            _cachedRecommendedActivities = null;
            _cachedRecommendedActivitiesAnalyticsName = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The interface version forwards here and ignores the task, which has already completed.
        /// </summary>
        void IStatefulService.ClearState() => ClearState();
    }
}
