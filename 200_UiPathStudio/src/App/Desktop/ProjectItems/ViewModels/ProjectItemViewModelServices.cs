using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ProjectItems.ViewModels
{
    /// <summary>Deletes a selection of several tree items, when it handles them.</summary>
    public interface IProjectExplorerMultiDeleteService
    {
        bool Handles(IEnumerable<object> items);

        void DeleteItems(IEnumerable<object> items);
    }

    /// <summary>The file and folder menu entries (open, rename, delete) of one tree node.</summary>
    public interface IFileSystemItemUiService : IActionUiService<TreeNodeViewModel<IProjectItem>>
    {
    }

    /// <summary>The menu entries of several selected files and folders; raised around their rename and delete.</summary>
    public interface IFileSystemMultiItemUiService : IActionUiService<IEnumerable<TreeNodeViewModel<IProjectItem>>>, IFileSystemMultiItemBehaviorEvents
    {
    }

    /// <summary>Deletes several selected files and folders.</summary>
    public interface IFileSystemMultiDeleteService : IProjectExplorerMultiDeleteService
    {
    }

    /// <summary>Raised when files of the project tree start being dragged: their paths and models.</summary>
    public class ProjectItemDragEventArgs : EventArgs
    {
        public ProjectItemDragEventArgs(IReadOnlyList<IProjectItem> projectItems, IDataObject dataObject)
        {
            ProjectItems = projectItems;
            DataObject = dataObject;
        }

        public IReadOnlyList<IProjectItem> ProjectItems { get; }

        public IDataObject DataObject { get; }
    }
}
