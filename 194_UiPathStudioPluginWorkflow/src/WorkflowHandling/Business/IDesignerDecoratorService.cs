namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;

public interface IDesignerDecoratorService
{
}
