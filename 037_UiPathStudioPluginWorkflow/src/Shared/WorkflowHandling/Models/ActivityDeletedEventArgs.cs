using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Models
{
    /// <summary>When, around the designer's delete command, a delete behaviour is called.</summary>
    public enum DeleteEventTrigger
    {
        OnceBeforeDeleteMenuActionExecuted,
        OnceAfterDeleteMenuActionExecuted
    }

    /// <summary>What the designer's delete behaviours get: the moment of the delete command they are called at.</summary>
    public class ActivityDeletedEventArgs : EventArgs
    {
        public ActivityDeletedEventArgs(DeleteEventTrigger eventTrigger)
        {
            EventTrigger = eventTrigger;
        }

        public DeleteEventTrigger EventTrigger { get; }
    }
}
