using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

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
        bool CanAcceptDropFiles(ProjectItemViewModelBase target, string[] draggedFiles);

        Task AcceptDropFiles(ProjectItemViewModelBase target, string[] droppedFiles, bool allowDuplicates);

        bool CanAcceptDrop(ProjectItemViewModelBase target, ProjectItemViewModelBase draggedObject);

        Task AcceptDropAsync(ProjectItemViewModelBase target, IEnumerable<ProjectItemViewModelBase> droppedObjects);
    }

    /// <summary>
    /// A node of the project tree that stands for a file or a folder.
    /// </summary>
    public interface IFileSystemProjectItemViewModel
    {
        string Path { get; }

        ICommand RenameCommand { get; }
    }
}
