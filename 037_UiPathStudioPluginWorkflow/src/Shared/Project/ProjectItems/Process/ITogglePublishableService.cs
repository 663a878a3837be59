using System.IO.Abstractions;
using System.Linq;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;

public interface ITogglePublishableService
{
    void TogglePublishableItem(IWorkflowProjectModel workflowProjectModel, string filePath);

    /// <summary>Sets the item's status from its ignored state.</summary>
    void TogglePublishableItem(IWorkflowProjectModel workflowProjectModel, WorkflowFileProjectItem item);

    void SetPublishableStatus(IWorkflowProjectModel workflowProjectModel, string filePath, EditingStatus status);
}
