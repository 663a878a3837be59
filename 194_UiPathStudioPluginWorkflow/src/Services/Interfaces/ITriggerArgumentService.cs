using System;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Keeps a workflow's arguments in step with its trigger: adds the trigger's arguments when a
    /// trigger is added, and removes them when the last trigger goes; refresh runs after a change.
    /// </summary>
    public interface ITriggerArgumentService
    {
        void AddTriggerArguments(ModelItem trigger, Action refresh);

        void RemoveTriggerArguments(ModelItem workflowItem, Action refresh);
    }
}
