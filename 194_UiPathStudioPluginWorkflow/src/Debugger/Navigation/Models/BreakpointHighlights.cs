/*
 * Data models for debugger highlighting in the workflow designer. ActivityHighlight names an
 * activity through a composite Id/IdRef pair and can carry a selectable item. WorkflowHighlight
 * adds a workflow id and file path and can be built from any IActivityIdentifier, which copies the
 * ids and the file path, or from a breakpoint, which copies only the ids. WorkflowHighlightResult
 * reports which workflow was handled and whether the activity is visible.
 */
using System;
using UiPath.Executor.Debugger.Api.Models;
using UiPath.Shared.Workflow;
using Breakpoint = UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models.Breakpoint;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models
{
    [Serializable]
    public class ActivityHighlight
    {        
        public HighlightType Type { get; set; } = HighlightType.FocusOnly;
        /// <summary>
        /// The composite id is get-only and created once, so every constructor fills its Id and
        /// IdRef in place instead of replacing the object.
        /// </summary>
        public CompositeActivityId ActivityId { get; } = new CompositeActivityId();

        public ActivityHighlight(string activityId, string activityIdRef = null)
        {
            ActivityId.Id = activityId;
            ActivityId.IdRef = activityIdRef;
        }

        public ActivityHighlight()
        {
        }
        
        public WorfklowSelectableItem Item { get; set; }
    }

    [Serializable]
    public sealed class WorfklowSelectableItem
    {
        public string Name { get; set; }
        public WorfklowItemType? Type { get; set; }
    }

    [Serializable]
    public sealed class WorkflowHighlight : ActivityHighlight, IActivityIdentifier
    {
        public WorkflowHighlight()
        {
        }

        public WorkflowHighlight(IActivityIdentifier context)
        {
            ActivityId.Id = context.ActivityId;
            ActivityId.IdRef = context.ActivityIdRef;
            WorkflowFilePath = context.WorkflowFilePath;
        }

        /// <summary>
        /// WorkflowId and WorkflowFilePath stay null here, since only the breakpoint's ids are
        /// copied.
        /// </summary>
        public WorkflowHighlight(Breakpoint breakpoint)
        {
            ActivityId.Id = breakpoint.ActivityId;
            ActivityId.IdRef = breakpoint.ActivityIdRef;
        }

        public string WorkflowId { get; set; }
        public string WorkflowFilePath { get; set; }
        public string ActivityIdRef => ActivityId.IdRef;
        /// <summary>
        /// Explicit implementation gives the interface's string ActivityId from the composite's Id,
        /// because the public ActivityId property already holds the composite object.
        /// </summary>
        string IActivityIdentifier.ActivityId => ActivityId.Id;
    }

    [Serializable]
    public class WorkflowHighlightResult
    {
        /// <summary>
        /// Defaults to true, and both constructors set it to true again.
        /// </summary>
        public bool IsActivityVisible { get; set; } = true;

        public WorkflowHighlightResult()
        {
            IsActivityVisible = true;
        }

        public WorkflowHighlightResult(string workflowId)
        {
            WorkflowId = workflowId;
            IsActivityVisible = true;
        }

        public string WorkflowId { get; set; }
    }
}
