/*
 * Declares the edit dialog contract: whether the object is new, the edited object model,
 * asynchronous save and cancel, focusing a tree node, and an awaitable indicate event.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Studio.App.Desktop.TreeNodes;
    using Studio.ObjectBrowser.Models;
    using Studio.ObjectBrowser.NodeModels;

    public interface IEditObjectViewModel
    {
        bool IsNew { get; }

        event Func<Task> OnIndicate;

        bool SavedOnIndicate { get; set; }

        Task Save();

        Task Cancel();

        ObjectModel Model { get; }

        void Focus(TreeNodeViewModel<INodeModel> item);
    }
}
