/*
 * Represents one workflow file in the coverage tree and tracks which of its coverable activities
 * have been hit. Marking an activity adds its id to a set, and the set size becomes the covered
 * count. That count, divided by the number of the model's coverable ids, gives a whole percentage,
 * and the percentage setter derives a confidence level from it. Executing the node opens the file.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Models;
using UiPath.Studio.App.Desktop.Commands;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels
{
    internal class CoveredWorkflowViewModel : TreeNodeViewModel<ICoveredWorkflow>
    {
        private const int MaximumCoveragePercentage = 100;
        private const int HighConfidenceStartPercent = 60;
        private const int MediumConfidenceStartPercent = 30;

        private int _coveredActivities = 0;
        private int _coveragePercentage = 0;
        private ActivityCoverageConfidenceLevel _coverageConfidence;
        /// <summary>
        /// A set, so the same activity reported by many trails counts only once.
        /// </summary>
        private readonly HashSet<string> _coveredActivityIds = new HashSet<string>();
        private readonly IOpenCloseCommandsService _openCloseCommandsService;
        /// <summary>
        /// Virtual so the test case subclass can show a different icon. It is read in the base
        /// constructor, and because C# runs derived initializers before that constructor body, the
        /// override's value is the one used.
        /// </summary>
        protected virtual string IconUri { get; } = "XamlFileIcon";

        public int CoveragePercentage
        {
            get { return _coveragePercentage; }
            set
            {
                SetIfChanged(value, ref _coveragePercentage);
                SetCoverageConfidence(_coveragePercentage);
            }
        }

        public ActivityCoverageConfidenceLevel CoverageConfidence
        {
            get { return _coverageConfidence; }
            private set { SetIfChanged(value, ref _coverageConfidence); }
        }

        public int CoveredActivities
        {
            get => _coveredActivities;
            set
            {
                _coveredActivities = value;
                // With no coverable ids the percentage is left unchanged rather than dividing by
                // zero. Example: 4 distinct ids out of 10 gives 40 percent, which is Medium.
                if (Model.ActivityIds.Any())
                {
                    CoveragePercentage = (_coveredActivities * MaximumCoveragePercentage) / Model.ActivityIds.Count();
                }
            }
        }

        public CoveredWorkflowViewModel(CoveredWorkflowViewModel parent,
            CoveredWorkflow item,
            IResourceIconsService resourceIconsService,
            IOpenCloseCommandsService openCloseCommandsService)
            : base(parent, item, null, resourceIconsService)
        {
            _openCloseCommandsService = openCloseCommandsService;

            // Must execute as last so the resource strings are initialized
            Icon = _resourceIconsService?.GetDrawingImageFromKey(IconUri);
        }

        /// <summary>
        /// Doesn't check the id against the model's list; callers do that before calling.
        /// </summary>
        public void MarkActivityAsCovered(string activityId)
        {
            _coveredActivityIds.Add(activityId);
            CoveredActivities = _coveredActivityIds.Count;
        }

        public override void Execute()
        {
            _openCloseCommandsService.OpenPath(Model.Path);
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
