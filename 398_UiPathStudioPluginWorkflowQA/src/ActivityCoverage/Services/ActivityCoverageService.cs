/*
 * Extends the shared execution-trail proxy to turn debugger trails into activity coverage marks:
 * Ghost means covered and Seen means uncovered, and each has a hidden variant. When a Ghost trail
 * arrives for a workflow that has no trails yet, every coverable activity there, and in the
 * workflow the mock was made from, is first marked uncovered. Trails produced in a mock are moved
 * to the source workflow path and stored through the dispatcher. They are announced through
 * ExecutionTrailAdded when recorded before execution. The filter field decides which variant each
 * mark takes, and changing it re-marks every stored trail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Models;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Services
{
    internal class ActivityCoverageService : ExecutionTrailProxy, IActivityCoverageService
    {
        /// <summary>
        /// Starts as None, so before any SetCoverageFilter call Ghost marks become Hidden and
        /// seeded uncovered marks become SeenHidden.
        /// </summary>
        private ActivityCoverageFilter _filter;

        private readonly IActivityCoverageViewService _coverageViewService;

        private readonly IMockingManagementService _mockingManagementService;

        public event EventHandler<ActivityCoverageData> ExecutionTrailAdded;
        public event EventHandler ExecutionTrailCleared;

        public ActivityCoverageService(
            IAppDomainController appDomainController,
            IDocumentService documentService,
            IDispatcherService dispatcherService,
            IProjectContextNavigator projectContextNavigator,
            IProjectService projectService,
            IActivityCoverageViewService coverageViewService,
            IMockingManagementService mockingManagementService,
            IDesignerFindService designerDebugService)
            : base(
                appDomainController,
                documentService,
                dispatcherService,
                projectContextNavigator,
                projectService,
                designerDebugService)
            
        {
            _coverageViewService = coverageViewService;
            _mockingManagementService = mockingManagementService;

            // Closing the project raises the cleared event so listeners reset their coverage data;
            // this handler does not touch stored trails.
            _projectService.ProjectClosed += (s, e) =>
            {
                ExecutionTrailCleared?.Invoke(this, e);
            };
        }

        public void SetCoverageFilter(ActivityCoverageFilter filter)
        {
            _filter = filter;

            // Without an inner service there is nothing to re-mark, and only the filter is kept.
            var trails = InnerService?.GetExecutionTrails();
            if (trails == null)
                return;

            foreach (var trail in trails)
            {
                foreach (var markedItem  in trail.Value)
                {
                    
                    // Each stored mark is switched to the variant the new filter allows and
                    // re-added through the dispatcher. These calls are not awaited, so the method
                    // returns before the designer updates finish.
                    markedItem.TrailType = FilterMarking(markedItem);

                    _dispatcherService.InvokeAsync(()=> InnerService.AddExecutionTrail(markedItem));
                }
            }
        }

        public IEnumerable<string> GetCoverableActivityIds(string workflowPath)
        {
            var activityIds = InnerService?.GetCoverableActivityIds(workflowPath);
            return activityIds ?? Enumerable.Empty<string>();
        }

        public override async Task<ActivityExecutionTrail> AddExecutionTrail(IExecutionStateContext context)
        {
            // The base trail is always returned; coverage work runs only when CanAddTrail accepts
            // the context.
            var executionTrail = await base.AddExecutionTrail(context);

            if (CanAddTrail(context))
            {
                // A null Config leaves the event's test case path null.
                var testCasePath = context.Config?.StartDocument.FilePath;
                // Remapping and storing come first, so subscribers see the source workflow path
                // for trails produced inside a mock.
                executionTrail = await UpdateExecutionTrailForMocks(executionTrail);
                var coverageData = new ActivityCoverageData(executionTrail, testCasePath);

                // Only records taken before the activity runs raise the event; later records are
                // still stored but not announced.
                if (context.CurrentRecord.IsBeforeExecuting)
                {
                    ExecutionTrailAdded?.Invoke(this, coverageData);
                }
            }

            return executionTrail;
        }

        public override async Task Clear()
        {
            await base.Clear();
            ExecutionTrailCleared?.Invoke(this, EventArgs.Empty);
        }

        protected override async Task<ActivityMarkType> GetTrailType(IExecutionStateContext context)
        {
            var trailType = await base.GetTrailType(context);

            // The first covered mark for a workflow with no trails seeds uncovered marks for all
            // its coverable activities and for its mock source. This Ghost mark then stands out
            // against them.
            if (trailType == ActivityMarkType.Ghost)
            {
                if (!InnerService.GetExecutionTrail(context.WorkflowPath).Any())
                {
                    await MarkAllAsUncovered(context.WorkflowPath);
                    await MarkMockSourceAsUncovered(context.WorkflowPath);
                }

                // For example, filter Uncovered alone turns this covered mark into Hidden, while
                // Covered or Covered|Uncovered keeps it Ghost.
                if (!_filter.HasFlag(ActivityCoverageFilter.Covered))
                {
                    trailType = ActivityMarkType.Hidden;
                }
            }

            return trailType;
        }

        protected override void UpdateTrailType(IExecutionStateContext context)
        {
            base.UpdateTrailType(context);

            // After the base update, the panel is shown or hidden to follow the base class's
            // tracking flag.
            if (_coverageTracked)
                _coverageViewService.ShowActivityCoveragePanel();
            else
                _coverageViewService.HideActivityCoveragePanel();
        }

        private async Task MarkAllAsUncovered(string workflowPath)
        {
            var coverableIds = GetCoverableActivityIds(workflowPath);
            foreach (var activityId in coverableIds)
            {
                var markType = _filter.HasFlag(ActivityCoverageFilter.Uncovered) ? ActivityMarkType.Seen : ActivityMarkType.SeenHidden;
                var executionTrail = new ActivityExecutionTrail(activityId, workflowPath, markType);
                // Each id is awaited in turn, so all seeding finishes before GetTrailType returns.
                await _dispatcherService.InvokeAsync(() => InnerService.AddExecutionTrail(executionTrail));
            }
        }

        private ActivityMarkType FilterMarking(ActivityExecutionTrail markedItem)
        {
            // Flips only between a mark and its hidden twin: Ghost and Hidden follow the Covered
            // flag, Seen and SeenHidden follow Uncovered, and any other type is returned
            // unchanged. For example, with filter Covered, Seen becomes SeenHidden and Hidden
            // becomes Ghost.
            if (markedItem.TrailType == ActivityMarkType.Ghost && !_filter.HasFlag(ActivityCoverageFilter.Covered))
            {
                return ActivityMarkType.Hidden;
            }
            else if (markedItem.TrailType == ActivityMarkType.Hidden && _filter.HasFlag(ActivityCoverageFilter.Covered))
            {
                return ActivityMarkType.Ghost;
            }
            else if (markedItem.TrailType == ActivityMarkType.Seen && !_filter.HasFlag(ActivityCoverageFilter.Uncovered))
            {
                return ActivityMarkType.SeenHidden;
            }
            else if (markedItem.TrailType == ActivityMarkType.SeenHidden && _filter.HasFlag(ActivityCoverageFilter.Uncovered))
            {
                return ActivityMarkType.Seen;
            }

            return markedItem.TrailType;
        }

        private async Task<ActivityExecutionTrail> UpdateExecutionTrailForMocks(ActivityExecutionTrail executionTrail)
        {
            // An empty result means the path is not a known mock, so it stays unchanged.
            var mockSourceWorkflowPath = GetMockSource(executionTrail.WorkflowPath);

            if (!string.IsNullOrEmpty(mockSourceWorkflowPath))
            {
                executionTrail.WorkflowPath = mockSourceWorkflowPath;
            }

            // Stored under the possibly remapped path, so coverage for a mock lands on its source
            // workflow.
            await _dispatcherService.InvokeAsync(() => InnerService.AddExecutionTrail(executionTrail));
            return executionTrail;
        }

        private async Task MarkMockSourceAsUncovered(string workflowPath)
        {
            var mockSourceWorkflowPath = GetMockSource(workflowPath);
            // Seeds the source only while it has no trails, so a source that already has trails is
            // left as it is.
            if (!string.IsNullOrEmpty(mockSourceWorkflowPath) && !InnerService.GetExecutionTrail(mockSourceWorkflowPath).Any())
            {
                await MarkAllAsUncovered(mockSourceWorkflowPath);
            }
        }

        private string GetMockSource(string workflowPath)
        {
            var originalFilePath = string.Empty;
            var mockInfo = _mockingManagementService.GetMockInfoForMock(workflowPath);
            if (mockInfo != null && !string.IsNullOrEmpty(mockInfo.SourceWorkflowPath))
            {
                // The stored source path is resolved against the current project directory, so
                // relative entries become absolute.
                originalFilePath = mockInfo.SourceWorkflowPath.MakeAbsolute(_projectService.CurrentProject.Directory);
            }
            return originalFilePath;
        }
    }
}
