namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

/// <summary>
/// Cleans a workflow file that is not open in a designer.
/// </summary>
public interface IClosedFileCleaner : IFileCleaner
{
}
