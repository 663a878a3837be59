namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

public interface IProjectResourceActionFactoriesProvider
{
}
