/*
 * Handles drops onto a project tree node in two ways: moving items already in the project tree,
 * and copying files or folders dropped from outside. A move is checked for name clashes with the
 * target's children and among the dropped items. It is then passed to the rename behavior as one
 * map from new path to item. Outside drops are copied on a background task under a busy indicator,
 * and a failing item is logged and skipped. Each registered file system events service is then
 * told which source paths were copied to which destinations.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Shared;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Logging;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Shared;
using UiPath.Studio.Shell.ViewModels.Project.Behaviors;
using UiPath.Project;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FileSystemProjectItemDropBehavior : IFileSystemProjectItemDropBehavior
    {
        private readonly IFileSystemProjectItemRenameBehavior _renameBehavior;
        private readonly IProjectService _projectService;
        private readonly IBusyService _busyService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IExtendedFileSystem _extendedFileSystem;

        public FileSystemProjectItemDropBehavior(IFileSystemProjectItemRenameBehavior renameBehavior,
            IProjectService projectService,
            IBusyService busyService,
            IMessageBoxService messageBoxService,
            IOutputLoggerService outputLoggerService,
            IExtendedFileSystem extendedFileSystem)
        {
            _renameBehavior = renameBehavior;
            _projectService = projectService;
            _busyService = busyService;
            _messageBoxService = messageBoxService;
            _outputLoggerService = outputLoggerService;
            _extendedFileSystem = extendedFileSystem;
        }

        /// <summary>
        /// Allows a move only for a file system item dropped onto a node that has a known location.
        /// That location must differ from the item's path, must not already hold the item as a
        /// child, and must not lie inside the item.
        /// </summary>
        public bool CanAcceptDrop(TreeNodeViewModel<IProjectItem> targetObject, ProjectItemViewModelBase draggedObject)
        {
            if (draggedObject is FileSystemProjectItemViewModelBase item)
            {
                var dropedPath = item.Path;
                var destinationPath = targetObject?.Model?.Location;
                // A null target, model or location makes this comparison null, which is not false,
                // so the drop is refused just as it is for an equal path.
                if (destinationPath?.IsPathEqual(dropedPath) != false)
                    return false;

                if (targetObject.Children.Contains(item))
                    return false;

                // Refuses moving a folder into its own descendant, e.g. dragging C:\P\A onto
                // C:\P\A\Sub.
                if (dropedPath.IsPathBaseOf(destinationPath))
                    return false;

                return true;
            }
            return false;
        }

        public async Task AcceptDropAsync(TreeNodeViewModel<IProjectItem> targetObject, IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            // Reverse is lazy and comes before both passes below. The name check and the queueing
            // loop therefore both see the items last-first, and entries go into the dictionary in
            // that order.
            droppedObjects = droppedObjects.Reverse();
            // A clash with any direct child of the target stops the whole drop; the check shows
            // its own error.
            if (HasChildWithSameName(targetObject, droppedObjects))
            {
                return;
            }

            var itemsToRename = new Dictionary<string, IFileSystemProjectItemViewModel>();
            foreach (var item in droppedObjects)
            {
                if (item is FileSystemProjectItemViewModelBase draggedItem)
                {
                    // The item keeps its display name under the target's location, e.g. target
                    // C:\P\Sub and item Main.xaml give C:\P\Sub\Main.xaml.
                    var newPath = _extendedFileSystem.Path.Combine(targetObject.Model.Location, draggedItem.DisplayName);
                    // Two dropped items with the same display name cannot both be queued, so such a
                    // drop is refused with one error message.
                    if (itemsToRename.ContainsKey(newPath))
                    {
                        _messageBoxService.ShowError(string.Format(LocalizationResources.strings.ProjectExplorer_SameFileName_Error, draggedItem.DisplayName));
                        return;
                    }
                    itemsToRename.Add(newPath, draggedItem);
                }
            }
            // Items that are not file system items are skipped above, so a drop made only of those
            // has nothing to rename.
            if (itemsToRename.Any())
            {
                // renaming handles displaying validation messages and refreshes the view and moving to the new location
                await _renameBehavior.RenameAsync(itemsToRename);
            }
        }

        /// <summary>
        /// Outside drops are never refused here; problems surface per item while copying.
        /// </summary>
        public bool CanAcceptDropFiles(TreeNodeViewModel<IProjectItem> targetObject, string[] draggedFiles)
        {
            return true;
        }

        /// <summary>
        /// With allowDuplicates each copy gets a unique path; without it, the plain name under the
        /// target is used. The copying runs off the calling thread, and the busy indicator is
        /// disposed before the events services are notified.
        /// </summary>
        public async Task AcceptDropFiles(TreeNodeViewModel<IProjectItem> targetObject,
            string[] droppedFiles,
            bool allowDuplicates)
        {
            var copiedItems = new Dictionary<string, string>();
            using (_busyService.Begin(UiPath.Studio.App.Desktop.LocalizationResources.strings.CopyBusyMessage))
            {
                await Task.Run(() =>
                {
                    // Each item has its own try block, so a failing copy, such as a folder dropped
                    // into its own subfolder, is logged to the output and the rest still run.
                    foreach (var file in droppedFiles)
                    {
                        try
                        {
                            string newPath = null;
                            if (_extendedFileSystem.File.GetAttributes(file).HasFlag(FileAttributes.Directory))
                            {
                                newPath = CopyDirectory(targetObject, file, allowDuplicates);
                            }
                            else
                            {
                                newPath = CopyFile(targetObject, file, allowDuplicates);
                            }

                            if (newPath != null)
                            {
                                // Only copies that returned a destination are recorded, keyed by
                                // source path.
                                copiedItems.Add(file, newPath);
                            }
                        }
                        catch (Exception e)
                        {
                            e.Trace(nameof(AcceptDropFiles));
                            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, e.Message, LogLevel.Error));
                        }
                    }
                });
            }

            // Services are awaited one after another, and they are called even when nothing was
            // copied, with an empty map.
            foreach(var fsItems in _projectService.EnumerateRegisteredServices<IFileSystemEventsService<IProjectItem>>())
            {
                await fsItems.OnFileSystemCopied(copiedItems);
            }
        }

        private string CopyFile(TreeNodeViewModel<IProjectItem> targetObject, string filePath, bool allowDuplicate)
        {
            var fileName = _extendedFileSystem.Path.GetFileName(filePath);
            var destinationPath = _extendedFileSystem.Path.Combine(targetObject.Model.Location, fileName);
            if (allowDuplicate)
            {
                destinationPath = _extendedFileSystem.GetUniquePath(destinationPath);
            }
            _extendedFileSystem.File.Copy(filePath, destinationPath);
            return destinationPath;
        }

        private string CopyDirectory(TreeNodeViewModel<IProjectItem> targetObject, string directoryPath, bool allowDuplicate)
        {
            var dirName = _extendedFileSystem.Path.GetFileName(directoryPath);
            var destinationPath = _extendedFileSystem.Path.Combine(targetObject.Model.Location, dirName);
            // A folder dropped onto itself gets its own path as the destination instead of a child
            // named after it; the unique-path step below then works from that path.
            if (directoryPath.IsPathEqual(targetObject.Model.Location))
            {
                destinationPath = directoryPath;
            }
            else if (directoryPath.IsPathBaseOf(targetObject.Model.Location))
            {
                // known issue with moving a directory in one of it's child directories
                throw new IOException(string.Format(LocalizationResources.strings.ProjectExplorer_CopySubpath_ErrorMessage, targetObject.Model.Location, directoryPath));
            }

            if (allowDuplicate)
            {
                destinationPath = _extendedFileSystem.GetUniquePath(destinationPath);
            }

            _extendedFileSystem.DirectoryCopy(directoryPath, destinationPath);
            return destinationPath;
        }

        /// <summary>
        /// Compares the target's direct child locations with the paths the dropped items would
        /// take, using plain string equality. Up to ten distinct clashes are reported in one error,
        /// joined by line breaks. A null target or model counts as no clash. E.g. dropping
        /// Main.xaml onto C:\P while C:\P\Main.xaml exists shows Main.xaml and returns true.
        /// </summary>
        private bool HasChildWithSameName(TreeNodeViewModel<IProjectItem> targetObject, IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            var duplicate = targetObject?.Model
                ?.GetChildren(false)
                .Select(m => m.Location)
                .Intersect(droppedObjects.Select(d => _extendedFileSystem.Path.Combine(targetObject.Model.Location, d.DisplayName)))
                .Distinct()
                .Take(10);

            if (duplicate != null && duplicate.Any())
            {
                var fileNames = duplicate.Select(p => _extendedFileSystem.Path.GetFileName(p)).Aggregate((s1, s2) => s1 + Environment.NewLine + s2);
                _messageBoxService.ShowError(string.Format(LocalizationResources.strings.ProjectExplorer_SameFileName_Error, fileNames));
                return true;
            }

            return false;
        }
    }
}
