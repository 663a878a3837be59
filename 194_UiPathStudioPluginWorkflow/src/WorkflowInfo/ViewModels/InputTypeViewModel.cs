namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.ViewModels;

public class InputTypeViewModel
{
}
