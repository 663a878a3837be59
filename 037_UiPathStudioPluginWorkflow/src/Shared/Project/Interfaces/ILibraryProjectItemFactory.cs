namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>The factory of a library project's tree items.</summary>
public interface ILibraryProjectItemFactory : IWorkflowProjectItemFactory
{
}
