namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

/// <summary>
/// Cleans a workflow file that is open in a designer, through the designer's model, and saves it.
/// </summary>
public interface IDesignerOpenedFileCleaner : IClosedFileCleaner
{
}
