/*
 * Declares an action UI service over project reference models that also builds a tree node for an
 * ActivityWithReference under a parent node.
 */
namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces
{
    using App.Desktop.TreeNodes;
    using Contracts.Desktop;
    using Models;
    using Models.Interfaces;

    public interface IActivityWithReferenceUiService : IActionUiService<IProjectReferenceModel>
    {
        TreeNodeViewModel<IProjectReferenceModel> CreateTreeNode(ActivityWithReference activity, TreeNodeViewModel<IProjectReferenceModel> parent);
    }
}
