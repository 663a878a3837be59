using System.Activities.Presentation.Services;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A behavior run on the designer's ModelService.ModelChanged event.
/// </summary>
public abstract class ModelService_ModelChangedBehavior : ICustomDesignerBehavior<ModelChangedEventArgs>
{
    public abstract void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject);
}
