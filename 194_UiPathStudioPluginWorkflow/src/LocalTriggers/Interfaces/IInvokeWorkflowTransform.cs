using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    public interface IInvokeWorkflowTransform
    {
        /// <summary>
        /// Builds an activity from a workflow's trigger and handler activities.
        /// </summary>
        Activity Transform(WorkflowInfo workflow, List<Activity> triggerActivities, List<Activity> handlerActivities, TransformArgs args);
    }
}
