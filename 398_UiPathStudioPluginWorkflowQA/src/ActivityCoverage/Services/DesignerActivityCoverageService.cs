/*
 * Designer-side execution-trail service that also reports which activities in the open workflow
 * count for coverage. It lets coverage mark types update designer markings alongside the types the
 * base allows.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Services
{
    internal class DesignerActivityCoverageService : DesignerExecutionTrailService, IDesignerActivityCoverageService
    {
        private readonly IActivityMockingSyncService _mockingService;
        private readonly IRefactoringsService _refactoringsService;

        public DesignerActivityCoverageService(
            IActivityMockingSyncService mockingService,
            IRefactoringsService refactoringsService) 
        {
            _mockingService = mockingService;
            _refactoringsService = refactoringsService;
        }

        public IEnumerable<string> GetCoverableActivityIds(IEnumerable<ModelItem> modelItems)
        {
            // Null input yields nothing; because this is an iterator, none of these checks run
            // until enumeration starts.
            if (modelItems == null) yield break;

            //moving on with the assumption that studio can't debug multiple workflows at once
            if (_mockingService.IsMock(_filePath)) yield break;

            foreach (var item in modelItems)
            {
                var id = item?.GetActivityIdRef();
                // An item counts only if it has a non-empty id ref, is not a delegate argument, is
                // not commented out and is tracked. Null items fail the empty-id check and are
                // skipped.
                if (!string.IsNullOrEmpty(id)
                    && !item.IsDelegateArgument()
                    && !item.IsCommented(_refactoringsService)
                    && item.IsTracked()
                )
                {
                    yield return id;
                }
            }
        }

        protected override bool CanUpdateMarking(ActivityMarkType trailType)
        {
            // Coverage mark types are always allowed to update; other types defer to the base
            // rule.
            if (trailType.IsActivityCoverage())
                return true;
            else
                return base.CanUpdateMarking(trailType);
        }
    }
}
