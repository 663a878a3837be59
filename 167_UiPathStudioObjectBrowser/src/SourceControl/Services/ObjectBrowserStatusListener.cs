/*
 * Updates the uncommitted marker on object browser nodes of the local library when source control
 * reports a status change. Commit, revert and refresh clear the marker on affected objects, delete
 * hidden files under the local folder and refresh the selected source. A pending operation sets
 * the marker instead. Each path is mapped to a directory that holds an object, through
 * FindMetaFileInParents or a fallback directory, then turned into an object model whose Id locates
 * the tree node.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.Interactivity;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services
{
    public class ObjectBrowserStatusListener : IObjectBrowserStatusListener
    {
        private readonly IExtendedFileSystem _fileSystem;
        private readonly IObjectBrowserShellService _browserService;
        /// <summary>
        /// Called each time it is needed, so every update sees the current main view model.
        /// </summary>
        private readonly System.Func<IObjectBrowserMainViewModel> _mainViewModel;

        public ObjectBrowserStatusListener(System.Func<IObjectBrowserMainViewModel> mainViewModel, 
            IObjectBrowserShellService browserService, IExtendedFileSystem fileSystem)
        {
            _mainViewModel = mainViewModel;
            _browserService = browserService;
            _fileSystem = fileSystem;
        }

        public async Task HandleStatusUpdated(IReadOnlyCollection<string> paths, OperationType operationType)
        {
            // Without a source view model there is no tree to update.
            if (_mainViewModel().SourceViewModel == null)
                return;

            var mainViewModel = _mainViewModel();
            // Only the first local source is used below.
            var localSourceViewModel = mainViewModel.SourceViewModel.SourcesList.Where(s => s is LocalObjectLibrarySourceViewModel).ToList();
            // Without a local source, localObjectsPath is empty. Contains("") would match every
            // path, so the loops below first check that a local source exists.
            var hasLocalSource = localSourceViewModel.Count > 0;
            var localObjectsPath = hasLocalSource ? localSourceViewModel[0].SourceModel?.FolderPath : "";

            var changedPaths = new HashSet<string>();

            if (operationType == OperationType.Commit || operationType == OperationType.Revert || operationType == OperationType.RefreshingView)
            {
                // The match is a case-insensitive substring test, not a prefix test. Paths with no
                // directory part are skipped.
                foreach (var path in paths.Where(a => hasLocalSource && a.ToLower().Contains(localObjectsPath.ToLower()) && !string.IsNullOrEmpty(Path.GetDirectoryName(a))))
                {
                    // If no meta file is found in the parents, the file's own directory is used.
                    var validDirectory = await _browserService.FindMetaFileInParents(localSourceViewModel[0].SourceModel, path) ?? Path.GetDirectoryName(path);
                    if(!string.IsNullOrEmpty(validDirectory))
                    {
                        changedPaths.Add(validDirectory);
                        var objectModel = new DesignerNodeConverter().GetObjectModel(_fileSystem.Path.ResolveDirectoryPath(validDirectory), false);
                        if (objectModel != null)
                        {
                            var node = mainViewModel.SourceViewModel.FindObjectNode(localSourceViewModel[0].SourceModel, objectModel.Id, "Name", true);
                            if(node != null)
                                node.ShowUncommittedStatus = false;
                        }
                    }
                }
                // After the nodes are updated, hidden files are cleaned from the whole local
                // folder tree.
                if (hasLocalSource)
                    DeleteLocalHiddenFiles(_fileSystem.DirectoryInfo.FromDirectoryName(localObjectsPath));
                // The refresh runs even when no path matched.
                await mainViewModel.SourceViewModel.RefreshSelectedSourceAsync();
            }
            else if (operationType == OperationType.Pending)
            {
                foreach (var path in paths.Where(a => hasLocalSource && a.ToLower().Contains(localObjectsPath.ToLower())))
                {
                    // A pending path may be a deletion, so the loop climbs to the nearest
                    // directory that still exists: for "C:\Lib\A\B\x.json" with B gone, it stops
                    // at A.
                    var objectInExistingDirectory = _fileSystem.FileInfo.FromFileName(path).Directory;
                    while (objectInExistingDirectory != null && !objectInExistingDirectory.Exists)
                    {
                        objectInExistingDirectory = objectInExistingDirectory.Parent;
                    }
                    // Skips only when a directory is left that still does not exist; a null result
                    // is filtered out below.
                    if(objectInExistingDirectory?.Exists == false)
                        continue;
                    var validDirectory = await _browserService.FindMetaFileInParents(localSourceViewModel[0].SourceModel, objectInExistingDirectory?.FullName) ?? objectInExistingDirectory?.FullName;
                    // Add returns false for a directory already seen, so each object is marked
                    // once per call.
                    if (objectInExistingDirectory != null && !string.IsNullOrEmpty(validDirectory) && changedPaths.Add(validDirectory))
                    {
                        var objectModel = new DesignerNodeConverter().GetObjectModel(_fileSystem.Path.ResolveDirectoryPath(validDirectory), false);
                        if (objectModel != null)
                        {
                            var node = mainViewModel.SourceViewModel.FindObjectNode(localSourceViewModel[0].SourceModel, objectModel.Id, "Name", true);
                            if(node != null)
                                node.ShowUncommittedStatus = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is done before the update; all work happens in HandleStatusUpdated.
        /// </summary>
        public Task HandleStatusUpdating(IReadOnlyCollection<string> paths, OperationType operationType)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes hidden files depth-first, then removes this directory if it is hidden and empty.
        /// </summary>
        private void DeleteLocalHiddenFiles(DirectoryInfoBase dir)
        {
            if (!dir.Exists)
                return;

            var files = dir.GetFiles().Where(a => (a.Attributes & FileAttributes.Hidden) != 0);
            foreach (var file in files)
            {
                file.Delete();
            }

            var dirs = dir.GetDirectories();
            foreach (var subDir in dirs)
            {
                DeleteLocalHiddenFiles(subDir);
            }

            // The contents are read again because the recursion above may have emptied the
            // subdirectories.
            if ((dir.Attributes & FileAttributes.Hidden) != 0 && dir.GetDirectories().Length == 0 && dir.GetFiles().Length == 0)
            {
                dir.Delete();
            }
        }
    }
}
