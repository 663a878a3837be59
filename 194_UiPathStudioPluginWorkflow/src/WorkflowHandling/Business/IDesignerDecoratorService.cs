namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;

/// <summary>The decorations shown over a designer in the simplified editor, such as its header message.</summary>
public interface IDesignerDecoratorService
{
    void HideHeaderMessage(string designerId);
}
