namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

public interface IProjectPackageManager
{
}
