using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>A folder of a workflow project's tree.</summary>
public interface IWorkflowFolderProjectItem : IProjectItem
{
}
