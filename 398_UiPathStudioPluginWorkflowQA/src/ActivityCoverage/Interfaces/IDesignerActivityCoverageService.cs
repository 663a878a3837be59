/*
 * Designer-side coverage contract that combines execution-trail and activity-marking behaviour. It
 * also narrows designer model items down to the ids of activities that coverage can track.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces
{
    internal interface IDesignerActivityCoverageService : IDesignerExecutionTrailService, IDesignerActivityMarkingService
    {
        IEnumerable<string> GetCoverableActivityIds(IEnumerable<ModelItem> modelItems);
    }
}
