namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

public interface IProjectCleanupServiceProjectEndpoint
{
}
