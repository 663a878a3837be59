namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

public interface IFileCleaner
{
}
