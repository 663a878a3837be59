namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

/// <summary>
/// The shell side of the project cleanup: cleans the current project's workflows through the
/// project process.
/// </summary>
public interface IProjectCleanupServiceShellEndpoint
{
    Task CleanProject(CancellationToken cancellationToken = default);
}
