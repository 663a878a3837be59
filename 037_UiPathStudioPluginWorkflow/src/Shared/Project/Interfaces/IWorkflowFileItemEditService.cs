namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>Whether a file of a workflow project may be deleted or renamed.</summary>
public interface IWorkflowFileItemEditService
{
    bool CanDelete(IWorkflowFileProjectItem item);

    bool CanRename(IWorkflowFileProjectItem file);
}
