namespace UiPath.Studio.Plugin.Workflow.Project;

public interface IReader
{
}
