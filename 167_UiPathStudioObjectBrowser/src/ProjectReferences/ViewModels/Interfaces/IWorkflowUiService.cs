/*
 * Declares an action UI service over project reference models that builds the tree's project,
 * folder and workflow nodes, with folder and workflow nodes placed under a parent view model. It
 * also takes document dirty-status updates, UI visibility changes and a request to clear.
 */
namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces
{
    using App.Desktop.TreeNodes;
    using Contracts;
    using Contracts.Desktop;
    using Models;
    using Models.Interfaces;

    public interface IWorkflowUiService : IActionUiService<IProjectReferenceModel>
    {
        TreeNodeViewModel<IProjectReferenceModel> CreateFolderNode(TreeNodeViewModel<IProjectReferenceModel> parentViewModel, FolderNodeModel folder);
        TreeNodeViewModel<IProjectReferenceModel> CreateProjectNode(ProjectNodeModel project);
        TreeNodeViewModel<IProjectReferenceModel> CreateWorkflowNode(TreeNodeViewModel<IProjectReferenceModel> parentViewModel, WorkflowNodeModel workflow);
        void UpdateDirtyStatus(IDocument document);
        void NotifyUiVisiblityChanged(bool isVisible);
        void Clear();
    }
}
