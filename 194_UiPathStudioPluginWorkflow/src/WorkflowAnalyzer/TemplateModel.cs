namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;

public class TemplateModel
{
}
