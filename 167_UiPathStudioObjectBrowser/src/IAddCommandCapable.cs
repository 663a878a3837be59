/*
 * Exposes an asynchronous add command whose parameter is a tree node view model.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser
{
    public interface IAddCommandCapable
    {
        IAsyncCommand<TreeNodeViewModel<INodeModel>> AddCommand { get; } 
    }
}
