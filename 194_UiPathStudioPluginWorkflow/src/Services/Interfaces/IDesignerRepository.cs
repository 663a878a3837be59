using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// Keeps the open workflow designers by id: adds one, finds one by id or by file path, lists and
/// removes them.
/// </summary>
public interface IDesignerRepository
{
    /// <summary>Adds a new, empty designer and returns its id.</summary>
    string AddDesignerWrapper();

    IWorkflowDesigner GetDesigner(string designerId);

    /// <summary>The designer with that id, or null when there is none.</summary>
    IWorkflowDesigner TryGetDesigner(string designerId);

    IWorkflowDesigner GetDesignerByFilePath(string filePath);

    IEnumerable<IWorkflowDesigner> GetAllDesigners();

    void Remove(string designerId);
}
