namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>A file of a library project's tree; it may be renamed only as the library allows.</summary>
public interface ILibraryFileProjectItem : IWorkflowFileProjectItem
{
    bool CanRename();
}
