namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

public interface IResourceSearchModel
{
}
