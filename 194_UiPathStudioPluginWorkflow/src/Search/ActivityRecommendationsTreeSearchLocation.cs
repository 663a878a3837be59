using System.Collections.Generic;
using System.Threading;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// The activities panel's recommendations: the activities of the panel that match the search,
    /// under a location of their own, ranked as recommended activities.
    /// </summary>
    internal sealed class ActivityRecommendationsTreeSearchLocation : ActivitiesToolWindowTreeSearchLocation
    {
        public ActivityRecommendationsTreeSearchLocation(ToolboxControlViewModel viewModel, IDesignerRepository designerRepository, ITelemetryProvider telemetryProvider)
            : base(viewModel, designerRepository, telemetryProvider)
        {
        }

        public override string LocationId => "ActivityRecommendationsLocation";

        protected override IEnumerable<SearchResult> GetResults(SearchParameters searchParameters, IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> allNodes, CancellationToken ct)
        {
            var results = new List<SearchResult>(base.GetResults(searchParameters, allNodes, ct));
            foreach (var result in results)
            {
                if (result is ActivitySearchResult activityResult)
                {
                    SetResultPriority(activityResult);
                }
            }

            return results;
        }

        protected override void SetResultPriority(ActivitySearchResult activitySearchResult)
        {
            activitySearchResult.Priority = ActivitySearchResultPriority.RecommendedActivity;
        }
    }
}
