/*
 * Contract that turns one workflow description and transform arguments into an Activity,
 * optionally initializing a bookmark resumer.
 */
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;

using WorkflowInfo = UiPath.Studio.Plugin.Workflow.LocalTriggers.Models.WorkflowInfo;

public interface IBranchTransform
{
    Activity Transform(WorkflowInfo workflow, TransformArgs args, bool initializeBookmarkResumer = false);
}
