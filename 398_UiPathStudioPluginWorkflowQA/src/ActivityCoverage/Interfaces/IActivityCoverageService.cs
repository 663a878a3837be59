/*
 * Extends the execution-trail proxy so listeners learn when coverage trails arrive or are cleared.
 * Callers can also set a display filter and ask which activities in a workflow can be covered.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Execution.Services;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces
{
    internal interface IActivityCoverageService : IExecutionTrailProxy
    {
        event EventHandler<Models.ActivityCoverageData> ExecutionTrailAdded;
        event EventHandler ExecutionTrailCleared;
        void SetCoverageFilter(ActivityCoverageFilter filter);
        IEnumerable<string> GetCoverableActivityIds(string workflowPath);
    }
}
