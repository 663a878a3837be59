using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>A file of a workflow project's tree.</summary>
public interface IWorkflowFileProjectItem : IProjectItem
{
    /// <summary>The file is listed in the project's ignored files, so it is not published.</summary>
    bool IsIgnored { get; }
}
