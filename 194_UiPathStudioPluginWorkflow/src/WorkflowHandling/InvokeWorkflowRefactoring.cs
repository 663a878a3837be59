namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public class InvokeWorkflowRefactoring
{
}
