namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Runs when a workflow designer opens, with the designer's owner and the object it shows.
/// </summary>
public interface IDesignerInitializationBehavior
{
    void Execute(IDesignerOwner designerOwner, object contextObject);
}
