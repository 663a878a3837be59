using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Models;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A behavior run when activities are deleted from the workflow designer.
/// </summary>
public abstract class WorkflowDesigner_DeleteBehavior : ICustomDesignerBehavior<ActivityDeletedEventArgs>
{
    public abstract void Execute(IDesignerOwner designerOwner, ActivityDeletedEventArgs contextObject);
}
