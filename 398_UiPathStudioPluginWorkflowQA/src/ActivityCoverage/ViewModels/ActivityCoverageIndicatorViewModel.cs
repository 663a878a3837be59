/*
 * Drives a coverage indicator for the workflow open in a designer editing context. The constructor
 * picks up the model service and waits for the execution trail service. When that service also
 * supports activity coverage, its marking events trigger a recount. Each recount intersects the
 * covered marked items with the activity ids the service treats as coverable and turns the ratio
 * into a whole percentage. The percentage setter then maps that percentage to a confidence level,
 * and clearing resets the display flag, the percentage and the cached count together.
 */
using System;
using System.Linq;
using UiPath.Shared.Activities;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels
{
    public class ActivityCoverageIndicatorViewModel : NotifyPropertyChangedImpl
    {
        private const int MaximumCoveragePercentage = 100;
        /// <summary>
        /// The thresholds are exclusive: above 60 percent is High, 31 to 60 is Medium, and 30 or
        /// less is Low.
        /// </summary>
        private const int HighConfidenceStartPercent = 60;
        private const int MediumConfidenceStartPercent = 30;

        /// <summary>
        /// Holds the count stored by the last recount; ComputeActivityCoverage skips the work when
        /// the new raw count equals it.
        /// </summary>
        private int _coveredActivities = 0;
        private bool _displayCoverage = false;
        private int _coveragePercentage = 0;
        private ActivityCoverageConfidenceLevel _coverageConfidence;
        private IDesignerActivityCoverageService _activityCoverageService;
        private System.Activities.Presentation.Services.ModelService _modelService;

        public bool DisplayCoverage
        {
            get { return _displayCoverage; }
            private set { SetIfChanged(value, ref _displayCoverage); }
        }

        public int CoveragePercentage
        {
            get { return _coveragePercentage; }
            private set {
                // The confidence level is re-derived on every assignment, so it follows the stored
                // percentage even when the value didn't change.
                SetIfChanged(value, ref _coveragePercentage);
                SetCoverageConfidence(_coveragePercentage);
            }
        }

        public ActivityCoverageConfidenceLevel CoverageConfidence
        {
            get { return _coverageConfidence; }
            private set { SetIfChanged(value, ref _coverageConfidence); }
        }

        public ActivityCoverageIndicatorViewModel(System.Activities.Presentation.EditingContext context)
        {
            // If the model service isn't available yet, the subscription below stores it once it
            // is published.
            _modelService = context.Services?.GetService<System.Activities.Presentation.Services.ModelService>();
            if (_modelService == null)
            {
                context.Services.Subscribe<System.Activities.Presentation.Services.ModelService>(ms =>
                {
                    _modelService = ms;
                });
            }
            context.Services.Subscribe<UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services.IDesignerExecutionTrailService>(OnExecutionTrailAvailable);
        }

        private void OnExecutionTrailAvailable(Debugger.Navigation.Services.IDesignerExecutionTrailService executionTrailService)
        {
            // Only an execution trail service that also implements the coverage interface is used,
            // so any other leaves the indicator hidden. The initial recount at the end picks up
            // markings made before the subscription.
            if (executionTrailService is IDesignerActivityCoverageService activityCoverageService)
            {
                _activityCoverageService = activityCoverageService;
                _activityCoverageService.ActivityMarkingChanged += (s, c) =>
                {
                    ComputeActivityCoverage();
                };

                _activityCoverageService.ActivityMarkingCleared += (s, e) =>
                {
                    ClearActivityCoverage();
                };

                ComputeActivityCoverage();
            }
        }

        private void ComputeActivityCoverage()
        {
            // Only markings whose type counts as covered are kept. With no coverage service the
            // count falls back to zero, which clears the indicator.
            var markedModelItems = _activityCoverageService?.MarkedModelItems.Values.Where(m => m.MarkType.IsActivityCovered());
            var coveredActivities = markedModelItems?.Count() ?? 0;

            if (coveredActivities > 0 && coveredActivities != _coveredActivities)
            {
                var coverableActivityIds = _activityCoverageService?.GetCoverableActivityIds(_modelService?.GetActivities()).ToList();
                var NumberOfCoverableActivities = coverableActivityIds?.Count ?? 0;

                // Marked items outside the coverable set are dropped. Example: 5 covered markings,
                // 3 of them among 8 coverable ids, gives 3 * 100 / 8 = 37 after integer division,
                // which is Medium.
                coveredActivities = markedModelItems.Select(v => v.ActivityId)
                    .Intersect(coverableActivityIds)
                    .Count();

                _coveredActivities = coveredActivities;
                // The indicator is hidden when nothing is coverable, and the ternary below keeps
                // the division away from a zero divisor.
                DisplayCoverage = NumberOfCoverableActivities > 0;
                CoveragePercentage = NumberOfCoverableActivities != 0 ? (coveredActivities * MaximumCoveragePercentage) / NumberOfCoverableActivities : 0;
            }
            else if (coveredActivities == 0)
            {
                ClearActivityCoverage();
            }
        }

        private void ClearActivityCoverage()
        {
            DisplayCoverage = false;
            CoveragePercentage = 0;
            _coveredActivities = 0;
        }

        private void SetCoverageConfidence(int coveragePercentage)
        {
            if (coveragePercentage > HighConfidenceStartPercent)
            {
                CoverageConfidence = ActivityCoverageConfidenceLevel.High;
            }
            else if (coveragePercentage > MediumConfidenceStartPercent)
            {
                CoverageConfidence = ActivityCoverageConfidenceLevel.Medium;
            }
            else
            {
                CoverageConfidence = ActivityCoverageConfidenceLevel.Low;
            }
        }
    }
}
