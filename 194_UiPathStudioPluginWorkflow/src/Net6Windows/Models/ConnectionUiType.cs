namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Models;

public enum ConnectionUiType
{
}
