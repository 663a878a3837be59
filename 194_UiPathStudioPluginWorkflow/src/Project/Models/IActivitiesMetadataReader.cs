namespace UiPath.Studio.Plugin.Workflow.Project.Models;

public interface IActivitiesMetadataReader
{
}
