namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

public enum AddActivityTrigger
{
}
