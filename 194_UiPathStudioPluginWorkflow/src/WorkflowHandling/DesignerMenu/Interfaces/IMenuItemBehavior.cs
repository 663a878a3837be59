namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.DesignerMenu.Interfaces;

public interface IMenuItemBehavior
{
}
