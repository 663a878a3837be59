/*
 * Searches the activities toolbox tree for a text query and adds matches to a shared results queue
 * in three passes: exact display-name matches, then recently used nodes, then all available nodes.
 * A static set of activity identities is cleared at the start of each search and filled as each
 * pass adds its results. That set is handed to the base class as its uniqueness check. Every
 * result is stamped with this location's id, which CanExecuteResult later compares to decide
 * whether a result belongs here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    internal class ActivitiesToolWindowTreeSearchLocation : ActivitiesTreeSearchLocationBase
    {
        /// <summary>
        /// Static, so one set is shared by all instances; it holds the type name and
        /// assembly-qualified name of each result added during the current search.
        /// </summary>
        private static readonly HashSet<ActivitySearchInfo> _uniqueResults = new();
        protected readonly IDesignerRepository _designerRepository;

        /// <summary>
        /// GetResults writes this value into every result, and CanExecuteResult claims a result
        /// only when its id equals it.
        /// </summary>
        public virtual string LocationId => "ActivitiesToolWindowLocation";

        public ActivitiesToolWindowTreeSearchLocation(
            ToolboxControlViewModel viewModel,
            IDesignerRepository designerRepository,
            ITelemetryProvider telemetryProvider)
            : base(viewModel, telemetryProvider, IsResultUnique)
        {
            _designerRepository = designerRepository;
        }

        public override Task GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentQueue<SearchResult> results, CancellationToken ct)
        {
            // Clearing comes first so identities from an earlier search don't count against this
            // one, even when the check below returns early.
            ClearResults();
            // A blank query, or tags without "Activity", adds nothing; all work here is
            // synchronous, so a completed task is returned either way.
            if (string.IsNullOrWhiteSpace(searchParameters.SearchString) || !searchParameters.SearchTags.Contains("Activity"))
            {
                return Task.CompletedTask;
            }

            var availableNodes = GetAvailableNodes();
            var recentNodes = _treeViewModel.GetRecentNodes();

            // The call order sets precedence: exact matches are queued first with top priority,
            // then recent nodes, then the full list, and each AddResults call records what it
            // added.
            GetResultsBasedOnExactMatch(searchParameters, availableNodes, results, ct);
            GetResultsFromGivenNodes(searchParameters, recentNodes, results, ct);
            GetResultsFromGivenNodes(searchParameters, availableNodes, results, ct);

            return Task.CompletedTask;
        }

        public override Task<bool> CanExecuteResult(SearchResult searchResult)
        {
            return Task.FromResult(searchResult.LocationId == LocationId);
        }

        protected override IEnumerable<SearchResult> GetResults(
            SearchParameters searchParameters,
            IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> allNodes,
            CancellationToken ct)
        {
            var results = base.GetResults(searchParameters, allNodes, ct);

            results.ForEach(result =>
            {
                result.LocationId = LocationId;
            });

            return results;
        }

        private static IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> FindExactMatchPattern(IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> activityNodes, string searchPattern)
        {
            if (string.IsNullOrWhiteSpace(searchPattern))
            {
                return Enumerable.Empty<TreeNodeViewModel<ToolboxItemModel>>();
            }

            // Whole display names are compared case-insensitively by lowering both sides, so
            // "assign" matches a node named "Assign" but not "Assign Multiple".
            return activityNodes.Where(node => node.DisplayName.ToLower() == searchPattern.ToLower());
        }

        private void GetResultsFromGivenNodes(SearchParameters searchParameters, IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> nodes, NotifiableConcurrentQueue<SearchResult> results, CancellationToken ct)
        {
            var res = GetResults(searchParameters, nodes, ct);
            AddResults(results, res);
        }

        private void GetResultsBasedOnExactMatch(SearchParameters searchParameters, IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> nodes, NotifiableConcurrentQueue<SearchResult> results, CancellationToken ct)
        {
            var exactMatchPatterns = FindExactMatchPattern(nodes, searchParameters.SearchString);
            if (exactMatchPatterns != null && exactMatchPatterns.Any())
            {
                var res = GetResults(searchParameters, exactMatchPatterns, ct);
                res.ForEach(r =>
                {
                    if (r is ActivitySearchResult activityResult)
                    {
                        // Only activity results carry a priority; results of other types are
                        // queued unchanged.
                        activityResult.Priority = ActivitySearchResultPriority.ExactMatch;
                    }
                });
                AddResults(results, res);
            }
        }

        private static bool IsResultUnique(SearchResult searchResult)
        {
            // The identity is rebuilt from the result, so finding it in the set means the same
            // activity was already added earlier in this search.
            var res = (searchResult as ActivitySearchResult)?.CreateSearchInfo();
            return !_uniqueResults.Contains(res);
        }

        private static void ClearResults()
        {
            _uniqueResults.Clear();
        }

        private static void AddResults(NotifiableConcurrentQueue<SearchResult> results, IEnumerable<SearchResult> toBeAdded)
        {
            // Results are queued before their identities are recorded; each result's Id must be an
            // ActivitySearchResultId, because its type name and assembly-qualified name form the
            // stored identity.
            results.AddRange(toBeAdded);
            foreach (var r in toBeAdded)
            {
                var resultId = r.Id as ActivitySearchResultId;
                _uniqueResults.Add(new(resultId.ActivityTypeName, resultId.ActivityAssemblyQualifiedName));
            }
        }
    }
}
