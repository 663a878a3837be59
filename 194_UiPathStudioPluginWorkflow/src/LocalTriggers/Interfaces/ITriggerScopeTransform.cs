/*
 * Contract that combines a workflow with its trigger and handler activities into one Activity,
 * using transform arguments and an optional flag that initializes a bookmark resumer.
 */
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    using WorkflowInfo = UiPath.Studio.Plugin.Workflow.LocalTriggers.Models.WorkflowInfo;

    public interface ITriggerScopeTransform
    {
        Activity Transform(WorkflowInfo workflow, List<Activity> triggerActivities, List<Activity> handlerActivities, TransformArgs args, bool initializeBookmarkResumer = false);
    }
}
