using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>
/// A library project: its ignored files are the private workflows, which stay out of the
/// library's public activities.
/// </summary>
public interface ILibraryProjectModel : IWorkflowProjectModel
{
}
