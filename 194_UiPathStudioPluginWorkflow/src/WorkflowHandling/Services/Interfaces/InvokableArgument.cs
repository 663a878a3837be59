namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Services.Interfaces;

public class InvokableArgument
{
}
