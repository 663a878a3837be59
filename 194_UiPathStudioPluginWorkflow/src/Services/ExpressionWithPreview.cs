namespace UiPath.Studio.Plugin.Workflow.Services;

public class ExpressionWithPreview
{
}
