namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// A behavior that the designer runs on one kind of designer event, with the designer's owner and
/// the event's arguments.
/// </summary>
public interface ICustomDesignerBehavior<in T>
{
    void Execute(IDesignerOwner designerOwner, T contextObject);
}
