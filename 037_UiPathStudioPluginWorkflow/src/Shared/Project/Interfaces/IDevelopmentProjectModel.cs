using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>
/// A development (process) project, which can run more than one entry point: its files that stay
/// out of the package, and its entry points by file.
/// </summary>
public interface IDevelopmentProjectModel : IWorkflowProjectModel
{
    /// <summary>The entry point of the file at the path relative to the project folder; null when the file is none.</summary>
    EntryPoint GetEntryPoint(string relativeFilePath);

    /// <summary>Makes the file at the location an entry point, under the given id (a new one when none is given).</summary>
    void AddEntryPoint(string location, Guid? uniqueId = null);

    void RemoveEntryPoint(string location);
}
