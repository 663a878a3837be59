
namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

/// <summary>Gives the project resource action factories that the loaded activity packages registered.</summary>
public interface IProjectResourceActionFactoriesProvider
{
    IEnumerable<ProjectResourceActionFactory> GetProjectResourceFactories();
}
