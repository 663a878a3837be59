using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.ViewModels
{
    /// <summary>A tree of the project's files: focus, open, copy into and delete its items.</summary>
    public interface IFilesTreeViewModel
    {
        bool FocusPath(string path);

        bool FocusPaths(string[] paths, bool activatePanel = true);

        bool ExecuteFile(string path);

        Task<bool> CopyFiles(string[] paths, object targetObject, bool allowDuplicates = false);

        void ExecuteItems(IEnumerable<object> items, object context = null);

        void DeleteItems(IEnumerable<object> items);
    }

    /// <summary>
    /// A handler (registered with the project service) that takes over drags and drops on the project
    /// tree for the items and targets that it accepts.
    /// </summary>
    public interface IProjectExplorerTreeMultiDragEvents
    {
        bool CanAccept(string path, ProjectItemViewModelBase target);

        bool CanAccept(IDataObject draggedDataObject, object targetElementViewModel, bool isDrop = false);

        bool CanCopy(string[] paths, object targetObject);

        bool CanBeginDrag(IEnumerable<object> draggedObjectViewModels);

        DragDropEffects OnBeginMultiDrag(IEnumerable<object> draggedObjectViewModels, IDataObject draggedDataObject);

        DragDropEffects OnMultiDragOver(IDataObject draggedDataObject, object targetElementViewModel);

        Task OnMultiDrop(IDataObject draggedDataObject, object targetElementViewModel);
    }

    /// <summary>The compare entries of a project item's menu.</summary>
    public interface ICompareProjectItemsUiService : IActionUiService<IProjectItem>
    {
    }

    /// <summary>The shell's own entries of a project item's menu.</summary>
    public interface IShellProjectItemUiService : IActionUiService<IProjectItem>
    {
    }
}
