/*
 * Turns toolbox activity tree nodes into search results for a tool-window tree search. The
 * constructor hands GetResultForNode to the base class as its per-node callback. That callback
 * first filters by the activity context parameters (data id or activity type), then by a text
 * match on the activity or any ancestor, and builds an ActivitySearchResult. Executing a result
 * records telemetry before delegating to the base. GetAvailableNodes and FindExactMatch help
 * derived classes collect nodes and locate one by its full class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.Trees.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Shared;
using System.Diagnostics;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    abstract internal class ActivitiesTreeSearchLocationBase : ToolWindowTreeSearchLocation<ToolboxControlViewModel, ToolboxItemModel>
    {
        /// <summary>
        /// Relevance used in place of a computed relevance of exactly 0, so such results still get
        /// a non-zero ranking.
        /// </summary>
        private const double ParentMatchIndex = 0.5;
        private const string ActivitySearchLocationId = "ActivitySearchLocation";
        protected const int INDEX_MULTIPLIER = 100;
        protected readonly ITelemetryProvider _telemetryProvider;

        protected ActivitiesTreeSearchLocationBase(ToolboxControlViewModel viewModel, ITelemetryProvider telemetryProvider, Func<UiPath.Studio.Contracts.SearchResult, bool> isResultUnique = null)
            : base(viewModel, new List<string>() { "Activity" }, GetResultForNode, isResultUnique)
        {
            _telemetryProvider = telemetryProvider;
        }

        public override Task<bool> ExecuteResult(UiPath.Studio.Contracts.SearchResult searchResult, object context)
        {
            // Telemetry is sent only when the id carries a non-empty analytics name and its node
            // holds an ActivityModel; the base execution runs in every case.
            if (searchResult.Id is ActivitySearchResultId activitySearchResultId && !activitySearchResultId.AnalyticsFriendlyName.IsNullOrEmpty())
            {
                var node = GetNode(searchResult.Id);
                if (node is ITreeNodeViewModel<ToolboxItemModel> modelNode && modelNode.Model is ActivityModel activityModel)
                {
                    // The action is labelled with namespace and search class name, for example
                    // "Ns.Sub" and "Assign" give "Ns.Sub.Assign".
                    _telemetryProvider.TrackAction(activitySearchResultId.AnalyticsFriendlyName, $"{activityModel.NamespaceString}.{activityModel.SearchClassName}");
                }
            }

            return base.ExecuteResult(searchResult, context);
        }

        public override bool CanResolve(SearchResultId searchResultId)
        {
            // Accepts any id implementing IActivitySearchResultId, not only the concrete
            // ActivitySearchResultId built below.
            return searchResultId is IActivitySearchResultId;
        }

        /// <summary>
        /// Returns null for nodes that fail the context filter or the text match.
        /// </summary>
        protected static ActivitySearchResult GetResultForNode(ITreeNodeViewModel<ToolboxItemModel> node, SearchParameters searchParameters)
        {
            string searchText = searchParameters.SearchString;
            SearchOptions searchOptions = searchParameters.SearchOptions;

            if (MatchesCriteria(node, searchParameters, searchText, searchOptions, out double relevance))
            {
                return GetSearchResult(node, relevance);
            }
            else
            {
                return null;
            }
        }

        private static ActivitySearchResult GetSearchResult(ITreeNodeViewModel<ToolboxItemModel> node, double relevance)
        {
            // The cast is not null-checked because GetSearchResult is reached only after
            // MatchesCriteria confirmed the model is an ActivityModel.
            var model = node.Model as ActivityModel;

            var searchResult = new ActivitySearchResult(
                new ActivitySearchResultId
                {
                    Id = node.Index.ToString(),
                    ActivityTypeName = model.SearchClassName,
                    ActivityAssemblyQualifiedName = model.Type?.AssemblyQualifiedName

                },
                node.DisplayName,
                node.GetTreePathAsString(),
                new List<string>() { "Activity" },
                ActivitySearchLocationId,
                relevance == 0 ? ParentMatchIndex : relevance);
            return searchResult;
        }

        /// <summary>
        /// The default priority; derived classes can override this to rank their results
        /// differently.
        /// </summary>
        protected virtual void SetResultPriority(ActivitySearchResult activitySearchResult)
        {
            activitySearchResult.Priority = ActivitySearchResultPriority.DefaultActivity;
        }

        /// <summary>
        /// Return the available activity nodes from classic and modern categories.
        /// </summary>
        protected List<ITreeNodeViewModel<ToolboxItemModel>> GetAvailableNodes()
        {
            var list = new List<ITreeNodeViewModel<ToolboxItemModel>>();

            // A null collection from either source counts as empty; modern/classic nodes are
            // appended after the available ones.
            list.AddRange(_treeViewModel.GetAvailableNodes() ?? Enumerable.Empty<ITreeNodeViewModel<ToolboxItemModel>>());
            list.AddRange(_treeViewModel.GetModernClassicNodes() ?? Enumerable.Empty<ITreeNodeViewModel<ToolboxItemModel>>());

            return list;
        }

        public static ITreeNodeViewModel<ToolboxItemModel> FindExactMatch(IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> activityNodes, string fullClassName)
        {
            if (string.IsNullOrWhiteSpace(fullClassName))
                return null;

            // The full name is split at its last dot, so "A.B.Assign" gives namespace "A.B" and
            // class "Assign".
            var lastIndexOfDot = fullClassName.LastIndexOf('.');

            // A name with no dot, a leading dot (index 0) or a trailing dot has no usable split
            // and yields null.
            if (lastIndexOfDot > 0 && lastIndexOfDot < fullClassName.Length - 1)
            {
                var classNamespace = fullClassName.Substring(0, lastIndexOfDot).StripDesign();
                var className = fullClassName.Substring(lastIndexOfDot + 1);
                // Namespaces are compared after StripDesign on both sides, while the class name
                // must match SearchClassName exactly; the first such node wins.
                return activityNodes.FirstOrDefault(node => (node.Model as ActivityModel)?.NamespaceString?.StripDesign() == classNamespace && className == (node.Model as ActivityModel)?.SearchClassName);
            }

            return null;
        }

        private static bool MatchesCriteria(ITreeNodeViewModel<ToolboxItemModel> node, SearchParameters searchParameters, string searchText, SearchOptions searchOptions, out double relevance)
        {
            relevance = 0;
            if (node.Model is not ActivityModel activityModel)
            {
                return false;
            }

            // The context filter runs before any text matching, so a matching ancestor cannot
            // bring back an activity excluded by data id or type.
            if (!IsActivityModelMatchingSearchParameters(activityModel, searchParameters))
            {
                return false;
            }

            var textMatches = ActivityModelHelper.IsMatching(
                activityModel,
                searchText,
                matchDescription: true,
                out relevance);

            // The ancestor walk runs only when the activity's own text fails, and the relevance
            // from the own match is kept either way.
            return textMatches || ParentMatchesSearchCriteria(node, searchText, searchOptions);
        }

        protected static bool IsActivityModelMatchingSearchParameters(ActivityModel activityModel, SearchParameters searchParameters)
        {
            // With no context, or a context that is not an ActivitySearchContext, every activity
            // passes.
            var activityParameters = (searchParameters?.SearchResultContext as ActivitySearchContext)?.Parameters;
            if (activityParameters == null)
            {
                return true;
            }

            // A data id takes precedence: when one is set, the activity type parameter is ignored.
            if (!string.IsNullOrEmpty(activityParameters.DataId))
            {
                // An activity without DataIds cannot match a requested data id.
                if (activityModel.DataIds is not { } dataIds)
                {
                    return false;
                }

                return dataIds.Any(d => d == activityParameters.DataId);
            }
            else if (activityParameters.ActivityType is string activityType)
            {
                // Type.GetType can throw on a malformed name; the exception is traced and the
                // activity is accepted, as it is when the type does not resolve.
                try
                {
                    var type = Type.GetType(activityType);

                    if (type != null)
                    {
                        return IsActivityTypeAssignableFromModel(type, activityModel);
                    }
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }
            }

            return true;
        }

        private static bool ParentMatchesSearchCriteria(ITreeNodeViewModel<ToolboxItemModel> node, string searchText, SearchOptions searchOptions)
        {
            // Recursion stops at the root, which is reported as not matching.
            if (node.Parent == null)
            {
                return false;
            }

            var parentActivityModel = node.Parent.Model as ActivityModel;
            // The parent's relevance is discarded; only whether it matched matters.
            var parentTextMatches = parentActivityModel != null && ActivityModelHelper.IsMatching(parentActivityModel, searchText, matchDescription: true, out double relevance);
            if (parentTextMatches)
            {
                return true;
            }

            // Non-activity ancestors are skipped but still climbed through, so any activity
            // ancestor up to the root can qualify the node.
            return ParentMatchesSearchCriteria(node.Parent, searchText, searchOptions);
        }

        private static bool IsActivityTypeAssignableFromModel(Type activityType, ActivityModel activityModel)
        {
            // Types whose name ends in "factory" (any case) are judged by what their Create method
            // returns rather than by their own type.
            if (!activityModel.Type.Name.EndsWith("factory", StringComparison.InvariantCultureIgnoreCase))
            {
                return activityType.IsAssignableFrom(activityModel.Type);
            }

            // A factory without a public Create method cannot satisfy the requested type.
            var createMethod = activityModel.Type.GetMethod("Create");
            if (createMethod == null)
            {
                return false;
            }

            return activityType.IsAssignableFrom(createMethod.ReturnParameter.ParameterType);
        }
    }
}
