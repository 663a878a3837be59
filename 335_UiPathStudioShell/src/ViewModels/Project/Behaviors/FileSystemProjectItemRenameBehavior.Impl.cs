/*
 * Moves or renames file system project items given as a map from new full path to view model. The
 * whole batch is checked first, and one item failing the rename check or the path-length limit
 * cancels it. Items are then moved on disk one by one, open documents under each old path are
 * repointed, and the models of each item and its descendants are recorded under their new paths.
 * Renamed files are then reported to the registered events services, and a sync is handed to the
 * project UI refresh to carry state and entry points onto the nodes at the new paths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Logging;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shared;
using UiPath.Studio.Shell.ViewModels.Project.Behaviors;
using UiPath.Studio.App.Desktop.ProjectItems;
using System.IO.Abstractions;
using UiPath.Project;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FileSystemProjectItemRenameBehavior : ProjectItemFileOperationsBaseBehavior, IFileSystemProjectItemRenameBehavior
    {
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Kept as a factory that is called at each use instead of being resolved at construction.
        /// </summary>
        private readonly Func<IProjectUIService> _projectUiServiceFunc;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IProfile _profile;

        public FileSystemProjectItemRenameBehavior(IProjectService projectService,
            IApplicationStateService stateService,
            IExtendedFileSystem extendedFileSystem,
            IDocumentService documentService,
            Func<IProjectUIService> projectUIServiceFunc,
            IProfile profile,
            IMessageBoxService messageBoxService)
            : base(projectService, stateService, extendedFileSystem)
        {
            _documentService = documentService;
            _projectUiServiceFunc = projectUIServiceFunc;
            _profile = profile;
            _messageBoxService = messageBoxService;
        }

        public async Task RenameAsync(IFileSystemProjectItemViewModel item, string newPath)
        {
            // A single rename goes through the batch overload, so it gets the same checks and
            // follow-up.
            await RenameAsync(new Dictionary<string, IFileSystemProjectItemViewModel> { { newPath, item } });
        }

        public async Task RenameAsync(IDictionary<string, IFileSystemProjectItemViewModel> itemsToRename)
        {
            if (!CanItemsBeRenamed(itemsToRename))
                return;

            var newPathsForModels = new Dictionary<string, IProjectItem>();
            foreach (var kvp in itemsToRename)
            {
                var item = kvp.Value;
                var newPath = kvp.Key;

                // Entries whose view model is not a file system item are skipped and take no part
                // in the follow-up.
                if (!(item is FileSystemProjectItemViewModelBase fileSystemViewModel))
                {
                    continue;
                }

                var itemPathsForModels = new Dictionary<string, IProjectItem>();
                // Recorded before the move, while the models still carry the old locations that
                // the child path mapping replaces.
                AddItemAndChildrenToDictionary(fileSystemViewModel, itemsToRename.Values, itemPathsForModels, newPath);
                // Items are moved one at a time and each move is awaited before the next, so a
                // later failure leaves the earlier moves in place. An item the user may not move
                // is skipped, and its paths are not passed on.
                try
                {
                    await RenameOnFileSystem(newPath, fileSystemViewModel);
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                // Reached only after a successful move; any other exception from the move leaves
                // this method before the post-rename actions run. Two entries that share a new
                // path would make Add throw.
                foreach (var entry in itemPathsForModels)
                {
                    newPathsForModels.Add(entry.Key, entry.Value);
                }
                fileSystemViewModel.IsSelected = false;
            }

            // Runs even when every move was skipped, with an empty map.
            await RunPostRenameActions(newPathsForModels);
        }

        private async Task RunPostRenameActions(IDictionary<string, IProjectItem> newPathsForModels)
        {
            // Only file entries are sent to the events services; folders are left out of this
            // notification but still take part in the tree sync.
            await NotifyRenameCompleted(newPathsForModels.Where(kv => kv.Value.ProjectItemType == ProjectItemType.File).ToDictionary());
            // The sync is handed to Refresh as a callback instead of being awaited here.
            _projectUiServiceFunc().Refresh(async () => await SyncRenamedItems(newPathsForModels));
        }

        private async Task NotifyRenameCompleted(Dictionary<string, IProjectItem> renamedProjectItems)
        {
            foreach(var fsItem in _projectService.EnumerateRegisteredServices<IFileSystemEventsService<IProjectItem>>())
            {
                await fsItem.OnFileSystemRenamed(renamedProjectItems);
            }
        }

        private async Task SyncRenamedItems(IDictionary<string, IProjectItem> newPathsForModels)
        {
            // The predicate runs for each project item. For an item at one of the new paths, it
            // copies state and entry points from the old model and answers true, and the matched
            // items are the ones refreshed at the end.
            var projectTreeNodes = await _projectService.CurrentProject?.Root
                ?.GetAllProjectItems(p =>
                {
                    if (p?.Location != null && newPathsForModels.ContainsKey(p.Location))
                    {
                        CopyPropertiesFromMovedToExistingNode(p, newPathsForModels.GetOrDefault(p.Location));
                        return true;
                    }
                    return false;
                });

            // Saves the project when any new path is an entry point. With the
            // EnableMultipleEntryPoints flag the new path is looked up relative to the project
            // directory; otherwise it must equal the default entry point's location exactly. The
            // lookup by new path can match because the predicate above has already moved entry
            // points onto the new nodes.
            if (_projectService.CurrentProject != null && newPathsForModels.Any(kv =>
                                                                               {
                                                                                   if (_profile.GetFlag("EnableMultipleEntryPoints"))
                                                                                   {
                                                                                       var relativePath = kv.Key.GetPathRelativeTo(_projectService.CurrentProject.Directory);
                                                                                       return _projectService.CurrentProject?.GetEntryPoint(relativePath) != null;
                                                                                   }

                                                                                   var defaultEntryPointLocation = _projectService.CurrentProject?.DefaultEntryPoint?.Location ?? string.Empty;
                                                                                   return kv.Key == defaultEntryPointLocation;
                                                                               }))
            {
                await _projectService.SaveAsync(_projectService.CurrentProject);
            }

            await _projectUiServiceFunc().RefreshItemsAsync(projectTreeNodes);
        }

        private void CopyPropertiesFromMovedToExistingNode(IProjectItem projectTreeNode, IProjectItem movedNode)
        {
            // Entry points are matched against the old model's location and moved to the node at
            // the new path, then the node is synced from the old model.
            UpdateEntryPoint(projectTreeNode, movedNode);
            projectTreeNode.SyncItem(movedNode);
        }

        private void UpdateEntryPoint(IProjectItem projectTreeNode, IProjectItem movedNode)
        {
            if (_projectService.CurrentProject == null)
            {
                return;
            }

            var defaultEntryPointLocation = _projectService.CurrentProject.DefaultEntryPoint?.Location;
            // The default entry point follows the move when it pointed at the old location, e.g.
            // C:\P\Main.xaml moved to C:\P\Sub\Main.xaml now refers to the node at the new path.
            if (defaultEntryPointLocation != null && defaultEntryPointLocation.IsPathEqual(movedNode?.Location))
            {
                _projectService.CurrentProject.DefaultEntryPoint = projectTreeNode;
            }

            if (!_profile.GetFlag("EnableMultipleEntryPoints"))
            {
                return;
            }

            var relativePath = (movedNode?.Location).GetPathRelativeTo(_projectService.CurrentProject.Directory);
            // With multiple entry points enabled, an old location registered as an entry point is
            // removed, and the new location is added with an empty Guid.
            if (_projectService.CurrentProject.GetEntryPoint(relativePath) != null && movedNode != null)
            {
                _projectService.CurrentProject.RemoveEntryPoint(movedNode.Location);
                _projectService.CurrentProject.AddEntryPoint(projectTreeNode.Location, Guid.Empty);
            }
        }

        private async Task RenameOnFileSystem(string newPath, FileSystemProjectItemViewModelBase vmToRename)
        {
            await MoveAsync(vmToRename, newPath);

            // Runs only when the move did not throw, so a failed move leaves open documents on
            // their old paths.
            RenameOpenFiles(vmToRename.Path, newPath);
        }

        private async Task MoveAsync(IFileSystemProjectItemViewModel item, string newPath)
        {
            var fromPath = GetFileSystemInfoForPath(item.Path);
            var toPath = GetFileSystemInfoForPath(newPath);
            try
            {
                await _extendedFileSystem.MoveAsync(fromPath, toPath);
            }
            catch (UnauthorizedAccessException)
            {
                // Permission failures are shown to the user and rethrown; RenameAsync catches them
                // and skips the item.
                _messageBoxService.ShowError(string.Format(LocalizationResources.strings.ProjectExplorer_MoveFileWithRestrictedPermission_ErrorMessage, fromPath.FullName));
                throw;
            }
            catch (Exception ex)
            {
                // Other failures are traced and rethrown, which ends the batch in RenameAsync.
                ex.Trace();
                throw ex;
            }
        }

        private void RenameOpenFiles(string path, string newPath)
        {
            // Matches documents at the path or beneath it, and ToList takes a snapshot before any
            // path changes. The old path text is replaced in each document path: moving C:\P\A to
            // C:\P\B\A turns C:\P\A\Main.xaml into C:\P\B\A\Main.xaml.
            foreach (var doc in _documentService.Documents.Where(d => path.IsPathBaseOf(d.FilePath) || path.IsPathEqual(d.FilePath)).ToList())
            {
                doc.FilePath = doc.FilePath.Replace(path, newPath);
            }
        }

        /// <summary>
        /// Stops at the first item that CanRename rejects or whose paths are too long; only the
        /// length error is written to the output log here.
        /// </summary>
        private bool CanItemsBeRenamed(IDictionary<string, IFileSystemProjectItemViewModel> itemsToRename)
        {
            foreach (var kvp in itemsToRename)
            {
                var item = kvp.Value;
                if (!CanRename(item))
                {
                    return false;
                }

                if (HasInvalidPathsLength(item, kvp.Key, out string errorMessage))
                {
                    OutputLogger.WriteMessage(new LogEventArgs(DateTime.Now, errorMessage, LogLevel.Error));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks each child under the parent's already-combined path. Together with
        /// HasInvalidPathsLength this walks the whole subtree and stops at the first path over its
        /// limit. An exception while walking counts as invalid, with its message as the error.
        /// </summary>
        private bool ChildrenHaveInvalidPathLengths(IFileSystemProjectItemViewModel folder, string destinationPath, out string errorMessage)
        {
            try
            {
                foreach (var childItem in folder.Children)
                {
                    if (childItem is IFileSystemProjectItemViewModel item && HasInvalidPathsLength(item, destinationPath, out errorMessage))
                    {
                        return true;
                    }
                }
                errorMessage = null;
                return false;
            }
            catch (Exception e)
            {
                e.Trace();
                errorMessage = e.Message;
                return true;
            }
        }

        /// <summary>
        /// Appends the item's display name to the destination and compares the length with the
        /// item's limit, then checks its children beneath that path. E.g. C:\P plus Main.xaml gives
        /// C:\P\Main.xaml, 14 characters, within the file limit of 259. A path of exactly 259
        /// characters still passes, since the test is strictly greater.
        /// </summary>
        private bool HasInvalidPathsLength(IFileSystemProjectItemViewModel item, string destinationPath, out string errorMessage)
        {
            try
            {
                destinationPath = _extendedFileSystem.Path.Combine(destinationPath, item.DisplayName);
                if (destinationPath.Length > GetMaxPathLength(item))
                {
                    errorMessage = string.Format(LocalizationResources.strings.ProjectItem_PathTooLong, GetMaxPathLength(item), destinationPath);
                    return true;
                }
                if (ChildrenHaveInvalidPathLengths(item, destinationPath, out errorMessage))
                {
                    return true;
                }
                errorMessage = null;
                return false;
            }
            catch (Exception e)
            {
                e.Trace();
                errorMessage = e.Message;
                return true;
            }
        }

        private void AddItemAndChildrenToDictionary(FileSystemProjectItemViewModelBase fileSystemViewModel, IEnumerable<IFileSystemProjectItemViewModel> itemsToRename, Dictionary<string, IProjectItem> newPathsToOldModels, string newPath)
        {
            // An item without a model adds nothing, so it is left out of the notifications and the
            // sync.
            if (fileSystemViewModel?.Model == null)
            {
                return;
            }

            if (fileSystemViewModel?.Model?.ProjectItemType == ProjectItemType.Folder)
            {
                // Takes each descendant that is a file system item and is not itself in the batch,
                // since batch members are recorded from their own entries. In each child's
                // location the folder's location is swapped for the new path, e.g. C:\P\A\x.xaml,
                // with C:\P\A moving to C:\P\B\A, becomes C:\P\B\A\x.xaml.
                foreach (var childNode in fileSystemViewModel.GetAllChildren()
                    .Where(c => itemsToRename.All(i => !i.Model.Location.IsPathEqual(c.Model.Location)) && c is FileSystemProjectItemViewModelBase))
                {
                    var childNewPath = childNode.Model.Location.Replace(fileSystemViewModel.Model.Location, newPath);
                    newPathsToOldModels.Add(childNewPath, childNode.Model);
                }
            }

            // we need to do this after iterating through the children, so the children of a folder are before the folder itself in this dictionary
            // this way we can get to the leaves, remove them from their parent, then move them and get to the next leaves
            newPathsToOldModels.Add(newPath, fileSystemViewModel.Model);
        }

        /// <summary>
        /// Folders get a lower limit than files: 246 characters against 259.
        /// </summary>
        private int GetMaxPathLength(IFileSystemProjectItemViewModel item)
        {
            return IsFolder(item.Path)
                ? 246
                : 259;
        }
    }
}
