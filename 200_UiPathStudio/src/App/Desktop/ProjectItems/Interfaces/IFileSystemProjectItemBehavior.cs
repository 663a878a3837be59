using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.ProjectItems.Interfaces
{
    /// <summary>
    /// What the project tree does with a file or folder; the commands take the item's view model.
    /// </summary>
    public interface IFileSystemProjectItemBehavior
    {
        ICommand RenameCommand { get; }

        ICommand DeleteCommand { get; }
    }

    public interface IFileProjectItemBehavior : IFileSystemProjectItemBehavior
    {
        ICommand OpenCommand { get; }

        ICommand OpenFileLocationCommand { get; }
    }

    public interface IFolderProjectItemBehavior : IFileSystemProjectItemBehavior
    {
        ICommand OpenCommand { get; }
    }

    /// <summary>
    /// Drops onto a node of the project tree: of files from outside, and of other nodes.
    /// </summary>
    public interface IFileSystemProjectItemDropBehavior
    {
        bool CanAcceptDropFiles(TreeNodeViewModel<IProjectItem> target, string[] draggedFiles);

        Task AcceptDropFiles(TreeNodeViewModel<IProjectItem> target, string[] droppedFiles, bool allowDuplicates);

        bool CanAcceptDrop(TreeNodeViewModel<IProjectItem> target, ProjectItemViewModelBase draggedObject);

        Task AcceptDropAsync(TreeNodeViewModel<IProjectItem> target, IEnumerable<ProjectItemViewModelBase> droppedObjects);
    }

    /// <summary>
    /// A node of the project tree that stands for a file or a folder.
    /// </summary>
    public interface IFileSystemProjectItemViewModel
    {
        string Path { get; }

        ProjectItemBase Model { get; }

        string DisplayName { get; }

        bool IsSelected { get; set; }

        ExtendedObservableCollection<TreeNodeViewModel<IProjectItem>> Children { get; }

        /// <summary>Asks the tree that holds the node to refresh.</summary>
        void EnsureRefresh();
    }
}

namespace UiPath.Studio.App.Desktop.ProjectItems.Interfaces
{
    /// <summary>The checks that a rename or delete of a project tree node passes first.</summary>
    public interface IProjectItemFileOperationsBaseBehavior
    {
        bool CanDelete(IFileSystemProjectItemViewModel item);

        bool CanRename(IFileSystemProjectItemViewModel item);
    }

    /// <summary>Deletes a node's file or folder (and closes its open documents).</summary>
    public interface IFileSystemProjectItemDeleteBehavior : IProjectItemFileOperationsBaseBehavior
    {
        Task DeleteAsync(IFileSystemProjectItemViewModel item);
    }

    /// <summary>Moves nodes' files and folders to new paths, keyed by the new path.</summary>
    public interface IFileSystemProjectItemRenameBehavior : IProjectItemFileOperationsBaseBehavior
    {
        Task RenameAsync(IFileSystemProjectItemViewModel item, string newPath);

        Task RenameAsync(IDictionary<string, IFileSystemProjectItemViewModel> itemsToRename);
    }

    /// <summary>A file of a web service reference: it keeps its name.</summary>
    public interface IFileWebServiceProjectItemBehavior : IFileProjectItemBehavior
    {
    }

    /// <summary>Raised around a rename or delete of several nodes at once.</summary>
    public interface IFileSystemMultiItemBehaviorEvents
    {
        event System.EventHandler OnMultiRenameStarting;

        event System.EventHandler OnMultiRenameCompleted;

        event System.EventHandler OnMultiDeleteStarting;

        event System.EventHandler OnMultiDeleteCompleted;
    }
}
