using System;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Common.Models
{
    /// <summary>A place in a workflow: the workflow's file and the id of an activity in it.</summary>
    public interface IWorkflowContext
    {
        string WorkflowPath { get; }

        string ActivityId { get; }
    }

    /// <summary>
    /// A place in a workflow; two places are equal when they match (the same file, by path
    /// comparison, and the same activity id).
    /// </summary>
    [Serializable]
    public class WorkflowContext : IWorkflowContext
    {
        public WorkflowContext(string workflowPath, string activityId)
        {
            WorkflowPath = workflowPath;
            ActivityId = activityId;
        }

        public string WorkflowPath { get; }

        public string ActivityId { get; }

        public override bool Equals(object obj) => obj is IWorkflowContext other && this.IsMatching(other);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(ActivityId ?? string.Empty);
    }
}
