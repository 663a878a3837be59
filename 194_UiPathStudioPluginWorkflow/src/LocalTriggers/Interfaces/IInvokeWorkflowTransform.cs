/*
 * Contract that builds one Activity from a workflow, its trigger activities and its handler
 * activities, using shared transform arguments.
 */
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    using WorkflowInfo = UiPath.Studio.Plugin.Workflow.LocalTriggers.Models.WorkflowInfo;

    public interface IInvokeWorkflowTransform
    {
        Activity Transform(WorkflowInfo workflow, List<Activity> triggerActivities, List<Activity> handlerActivities, TransformArgs args);
    }
}
