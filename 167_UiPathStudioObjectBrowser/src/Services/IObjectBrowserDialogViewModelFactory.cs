/*
 * Declares a factory of dialog view models: an app-and-screen view model for a parent, plus edit
 * view models for adding a typed child or editing a node.
 */
namespace UiPath.Studio.ObjectBrowser.Services
{
    using UiPath.Studio.App.Desktop.TreeNodes;
    using UiPath.Studio.ObjectBrowser.NodeModels;
    using UiPath.Studio.ObjectBrowser.ViewModels;

    public interface IObjectBrowserDialogViewModelFactory
    {
        AddAppAndScreenViewModel GetAddAppAndScreenViewModel(TreeNodeViewModel<INodeModel> parent);
        EditObjectViewModelBase GetAddViewModel(TreeNodeViewModel<INodeModel> parent, string type);
        EditObjectViewModelBase GetEditViewModel(TreeNodeViewModel<INodeModel> item);
    }
}
