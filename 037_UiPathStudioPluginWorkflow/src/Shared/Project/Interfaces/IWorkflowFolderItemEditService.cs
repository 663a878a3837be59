namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>Whether a folder of a workflow project may be deleted or renamed.</summary>
public interface IWorkflowFolderItemEditService
{
    bool CanDelete(IWorkflowFolderProjectItem item);

    bool CanRename(IWorkflowFolderProjectItem folder);
}
