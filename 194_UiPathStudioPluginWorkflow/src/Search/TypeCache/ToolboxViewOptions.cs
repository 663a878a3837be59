namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache;

public class ToolboxViewOptions
{
}
