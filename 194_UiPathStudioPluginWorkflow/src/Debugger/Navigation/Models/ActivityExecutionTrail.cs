using System;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models
{
    /// <summary>How the designer marks an activity: as run (finished or faulted), as covered by a test, or as seen, hidden or ghosted.</summary>
    public enum ActivityMarkType
    {
        None,
        ExecutionTrailFinished,
        ExecutionTrailError,
        ActivityCoverage,
        Seen,
        SeenHidden,
        Hidden,
        Ghost
    }

    /// <summary>The mark that a run left on an activity (by its IdRef) of a workflow file.</summary>
    [Serializable]
    public class ActivityExecutionTrail
    {
        public ActivityExecutionTrail(string activityIdRef, string workflowPath, ActivityMarkType trailType)
        {
            ActivityIdRef = activityIdRef;
            WorkflowPath = workflowPath;
            TrailType = trailType;
        }

        public string ActivityIdRef { get; }

        public string WorkflowPath { get; set; }

        public ActivityMarkType TrailType { get; set; }
    }
}
