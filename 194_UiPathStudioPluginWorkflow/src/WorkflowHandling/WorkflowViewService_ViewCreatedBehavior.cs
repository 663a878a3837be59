using System.Activities.Presentation.View;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A behavior run on the designer's ViewService.ViewCreated event, for each activity designer
/// that is created.
/// </summary>
public abstract class WorkflowViewService_ViewCreatedBehavior : ICustomDesignerBehavior<ViewCreatedEventArgs>
{
    public abstract void Execute(IDesignerOwner designerOwner, ViewCreatedEventArgs contextObject);
}
