using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A behavior run when something is dropped on the workflow designer.
/// </summary>
public abstract class WorkflowDesigner_DropBehavior : ICustomDesignerBehavior<DragEventArgs>
{
    public abstract void Execute(IDesignerOwner designerOwner, DragEventArgs args);
}
