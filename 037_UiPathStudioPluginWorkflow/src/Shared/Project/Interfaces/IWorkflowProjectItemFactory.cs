using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>The factory of a workflow project's tree items (root, folders, files, dependencies, web services).</summary>
public interface IWorkflowProjectItemFactory : IProjectItemFactory
{
}
