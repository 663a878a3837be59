using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Models
{
    /// <summary>
    /// When a delete behavior runs: once before the designer's delete menu action executes, and
    /// once after it.
    /// </summary>
    public enum DeleteEventTrigger
    {
        OnceBeforeDeleteMenuActionExecuted,
        OnceAfterDeleteMenuActionExecuted
    }

    /// <summary>
    /// The context handed to the delete behaviors of the workflow designer.
    /// </summary>
    public class ActivityDeletedEventArgs : EventArgs
    {
        public ActivityDeletedEventArgs(DeleteEventTrigger eventTrigger)
        {
            EventTrigger = eventTrigger;
        }

        public DeleteEventTrigger EventTrigger { get; }
    }
}
