using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>A file of a workflow project's tree.</summary>
public interface IWorkflowFileProjectItem : IProjectItem
{
}
