namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>A folder of a library project's tree; it may be renamed only as the library allows.</summary>
public interface ILibraryFolderProjectItem : IWorkflowFolderProjectItem
{
    bool CanRename();
}
