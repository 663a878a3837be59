/*
 * Base class that decides whether a file system project item may be deleted or renamed, with
 * helpers for telling folders from files. CanDelete and CanRename first let the item's model
 * refuse through IQueryCanDelete or IQueryCanRename, then share one set of checks: a non-empty
 * path, application state that allows both edit and file operations, a model not marked as
 * unmodifiable, and a path that is not read-only. A path counts as read-only when the current
 * project tracks the item and the project cannot be edited. Example: a tracked item while
 * CanEditProject returns false cannot be renamed.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal abstract class ProjectItemFileOperationsBaseBehavior : IProjectItemFileOperationsBaseBehavior
    {
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IProjectService _projectService;
        protected readonly IApplicationStateService _stateService;

        protected ProjectItemFileOperationsBaseBehavior(IProjectService projectService, IApplicationStateService stateService, IExtendedFileSystem extendedFileSystem)
        {
            _projectService = projectService;
            _stateService = stateService;
            _extendedFileSystem = extendedFileSystem;
        }

        public bool CanDelete(IFileSystemProjectItemViewModel item)
        {
            // The model can only refuse here; a model without IQueryCanDelete, or a null item,
            // goes on to the shared checks, which reject a null item through CanExecute.
            if (item?.Model is IQueryCanDelete canBeDeleteable && !canBeDeleteable.CanDelete())
            {
                return false;
            }
            return CanDeleteOrRename(item);
        }

        public bool CanRename(IFileSystemProjectItemViewModel item)
        {
            if (item?.Model is IQueryCanRename canRenameable && !canRenameable.CanRename())
            {
                return false;
            }
            return CanDeleteOrRename(item);
        }

        protected bool CanExecute(IFileSystemProjectItemViewModel item)
        {
            return !String.IsNullOrEmpty(item?.Path);
        }

        protected FileSystemInfoBase GetFileSystemInfoForPath(string path)
        {
            // An existing directory gives a directory info; anything else, including a path that
            // does not exist, gives a file info.
            return IsFolder(path) ? (FileSystemInfoBase)_extendedFileSystem.DirectoryInfo.FromDirectoryName(path) : _extendedFileSystem.FileInfo.FromFileName(path);
        }

        protected bool IsFolder(string path)
        {
            // Return false for empty path
            if (string.IsNullOrEmpty(path))
                return false;
            return _extendedFileSystem.Directory.Exists(path);
        }

        private bool CanDeleteOrRename(IFileSystemProjectItemViewModel item)
        {
            if (!CanExecute(item))
            {
                return false;
            }

            if (!_stateService.AllowEditOperations || !_stateService.AllowFileOperations)
            {
                return false;
            }

            // Only an explicit false blocks the operation; a null model or a null CanModify passes
            // this check.
            if (item.Model?.CanModify == false)
            {
                return false;
            }

            if (IsPathReadOnly(item))
            {
                return false;
            }

            return true;
        }

        private bool IsPathReadOnly(IFileSystemProjectItemViewModel item)
        {
            if (item?.Model == null)
            {
                return false;
            }
            // With no project service, no current project or an untracked item, isTracked is not
            // true, and the path is not treated as read-only.
            var isTracked = _projectService?.CurrentProject?.IsItemPathTracked(item.Model);

            return isTracked == true && !_stateService.CanEditProject();
        }
    }

}
