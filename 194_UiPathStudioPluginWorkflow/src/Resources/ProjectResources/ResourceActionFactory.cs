namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

public class ResourceActionFactory
{
}
