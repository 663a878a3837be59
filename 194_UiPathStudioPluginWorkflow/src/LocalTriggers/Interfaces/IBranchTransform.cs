using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;

public interface IBranchTransform
{
    /// <summary>
    /// Turns a trigger branch of a workflow into an activity.
    /// </summary>
    Activity Transform(WorkflowInfo workflow, TransformArgs args, bool initializeBookmarkResumer = false);
}
