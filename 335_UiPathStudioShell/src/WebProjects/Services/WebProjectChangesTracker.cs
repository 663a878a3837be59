/*
 * Decides whether a web project has local or remote changes, and turns local differences into an
 * ordered list of bulk update operations. Project open and update events replace the file system
 * enumerator, and the enumerator's cached visible files seed _trackedFiles. Later FilesChanged
 * events replace that set, while close and updating events clear it. Hashes of the tracked files
 * are compared with the project's stored original hashes and folders. Operations come out as
 * folder adds, then file removes, updates, moves, renames and adds, then folder removes. The diff
 * methods read _trackedFiles and the enumerator, so a project must have been opened first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services
{
    /// <summary>
    /// Responsible for the detection of local and remote changes within a <see cref="WebProject"/>.
    /// </summary>
    internal sealed class WebProjectChangesTracker : IWebProjectChangesTracker
    {
        /// <summary>
        /// Replaced on every open or update event and may be null when the project supplies none;
        /// close events only unsubscribe from it and do not clear it.
        /// </summary>
        private IFileSystemBackgroundEnumerator _fileSystemBackgroundEnumerator;
        /// <summary>
        /// Full paths of visible project files; null before the first open and after a close or
        /// updating event.
        /// </summary>
        private IReadOnlyCollection<string> _trackedFiles;
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// One factory shared by all calls; GetUpdateOperations calls Setup with the project root
        /// before any operation is built.
        /// </summary>
        private ProjectBulkUpdateOperationFactory _opsFactory = new();
        
        public WebProjectChangesTracker(IProjectService projectService, IFileSystem fileSystem)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;

            // Opened and Updated share one handler that re-acquires the enumerator, and Closed and
            // Updating share one that clears the tracked set, so the set is empty during an
            // update.
            _projectService.ProjectOpened += ProjectService_ProjectOpened;
            _projectService.ProjectUpdated += ProjectService_ProjectOpened;
            _projectService.ProjectClosed += ProjectService_ProjectClosed;
            _projectService.ProjectUpdating += ProjectService_ProjectClosed;
        }

        /// <summary>
        /// Gets the local and remote changes for a <see cref="WebProject"/>.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <param name="remoteProjectLastModifiedDate">The last modified date of the remote project. Can be optained by <see cref="IGetProjectLastModifiedDateOperation"/></param>
        /// <returns>The changes for the web project, null if no changes found</returns>
        public WebProjectChanges GetChanges(WebProject webProject, DateTime? remoteProjectLastModifiedDate)
        {
            // Without a remote date no result is built at all, so null is returned even when local
            // files have changed.
            if (!remoteProjectLastModifiedDate.HasValue)
            {
                return null;
            }

            return new WebProjectChanges {IsLocalDirty = HasLocalChanges(webProject), IsRemoteDirty = HasRemoteChanges(webProject, remoteProjectLastModifiedDate) };
        }

        /// <summary>
        /// Gets the update operations from local tracked files with respect to the original project files at remote.
        /// </summary>
        public async Task<List<ProjectBulkUpdateOperationDto>> GetUpdateOperationsFromDifferences(WebProject webProject)
        {
            // Old keys are relative, so they are joined to the project root to match the tracked paths.
            var oldFileHashes = webProject?.OriginalFilesHash?.ToDictionary(entry => _fileSystem.Path.Combine(webProject.LocalProjectPath, entry.Key), entry => entry.Value);
            var oldFolders = webProject?.OriginalFolders;

            // Keys are full tracked paths hashed fresh from disk; a file that cannot be read gets
            // a null hash.
            var newFileHashes = _trackedFiles.ToDictionary(filePath => filePath, filePath => ComputeHash(filePath));
            var newFolders = _fileSystemBackgroundEnumerator.GetProjectDirectoriesAsList();

            return await GetUpdateOperations(oldFileHashes, oldFolders, newFileHashes, newFolders, webProject.LocalProjectPath);
        }

        internal async Task<List<ProjectBulkUpdateOperationDto>> GetUpdateOperations(Dictionary<string, string> oldFileHashes, IReadOnlyCollection<string> oldFolders,
            Dictionary<string, string> newFileHashes, IReadOnlyCollection<string> newFolders, string localProjectPath)
        {
            _opsFactory.Setup(localProjectPath);

            // Kept as one lazy sequence that is used both for folder removals and to suppress
            // removal of files that sit directly in a removed folder.
            var removedFolders = oldFolders.Except(newFolders);

            var removeFolderOperations = GetRemovedFolderOperations(removedFolders);

            var addFolderOperations = GetAddFolderOperations(oldFolders, newFolders);

            var fileOperations = GetFileOperations(oldFileHashes, newFileHashes, removedFolders);

            var operations = SortOperations(removeFolderOperations, addFolderOperations, fileOperations);

            return operations;
        }

        private IOrderedEnumerable<ProjectBulkUpdateOperationDto> GetAddFolderOperations(IReadOnlyCollection<string> oldFolders, IReadOnlyCollection<string> newFolders)
        {
            // Sorting by depth puts a parent folder's add before its children's adds.
            return newFolders.Except(oldFolders)
                .Select(_opsFactory.AddFolderOp)
                .OrderBy(op => op.PathDepth);
        }

        private IEnumerable<ProjectBulkUpdateOperationDto> GetRemovedFolderOperations(IEnumerable<string> removedFolders)
        {
            return removedFolders
                .Where(folder =>
                {
                    // A removed folder is dropped when another removed folder is its base by
                    // IsPathBaseOf, so only the outermost removal in a removed subtree is emitted.
                    var nestedFolders = removedFolders.Any(f => folder != f && f.IsPathBaseOf(folder));
                    return !nestedFolders;
                })
                .Select(_opsFactory.RemoveFolderOp);
        }

        private static List<ProjectBulkUpdateOperationDto> SortOperations(IEnumerable<ProjectBulkUpdateOperationDto> removeFolderOperations,
            IOrderedEnumerable<ProjectBulkUpdateOperationDto> addFolderOperations, IEnumerable<ProjectBulkUpdateOperationDto> fileOperations)
        {
            // Folder adds come first so that moved and added files have a target. Folder removes
            // come last, after files have been moved out or removed.
            var operations =
                addFolderOperations.Concat(fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Remove))
                .Concat(fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Update))
                .Concat(fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Move))
                .Concat(fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Rename))
                .Concat(fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Add))
                .Concat(removeFolderOperations).ToList();

            return operations;
        }

        private IEnumerable<ProjectBulkUpdateOperationDto> GetFileOperations(Dictionary<string, string> oldFileHashes, Dictionary<string, string> newFileHashes, IEnumerable<string> removedFolders)
        {
            var fileOperations = new List<ProjectBulkUpdateOperationDto>();
            // Each old path matched by a current file is struck from this copy, and whatever is
            // left at the end becomes a remove.
            var notTouchedOldFiles = new Dictionary<string, string>(oldFileHashes);

            foreach (var (filePath, targetHash) in newFileHashes)
            {
                // A file whose content matches an old file is treated as the same file, possibly
                // moved or renamed, even when its path changed, unless that old file is still present.
                var oldPath = GetOldFilePathWithHash(oldFileHashes, targetHash, filePath);
                // Example: a.txt is copied to b.txt and a.txt still exists; the match for b.txt is
                // dropped, so b.txt becomes an add rather than a move of a.txt.
                if (oldPath != null && oldPath != filePath && newFileHashes.ContainsKey(oldPath))
                {
                    oldPath = null;
                }

                if (oldPath == null)
                {
                    // Same path with different content becomes an update, and oldPath is set so
                    // the file is not also removed.
                    if (oldFileHashes.ContainsKey(filePath))
                    {
                        fileOperations.Add(_opsFactory.UpdateFileOp(filePath));
                        oldPath = filePath;
                    }
                    else
                    {
                        fileOperations.Add(_opsFactory.AddFileOp(filePath));
                    }
                }
                else if (oldPath != filePath)
                {
                    var (newEntryName, newDirectoryName) = ExtractEntryAndDirectoryNames(filePath);
                    var (oldEntryName, oldDirectoryName) = ExtractEntryAndDirectoryNames(oldPath);

                    if (newDirectoryName != oldDirectoryName)
                    {
                        fileOperations.Add(_opsFactory.MoveFileOp(oldEntryName, oldPath, filePath));
                    }
                    if (newEntryName != oldEntryName)
                    {
                        fileOperations.Add(_opsFactory.RenameFileOp(oldEntryName, newEntryName, filePath));
                    }
                }
                if (oldPath != null)
                {
                    notTouchedOldFiles.Remove(oldPath);
                }
            }

            // Only the file's direct parent is checked against the removed folders, and the check
            // uses exact string matching.
            var remainingOldFilesOps = notTouchedOldFiles.Keys
                .Where(f => !removedFolders.Contains(Path.GetDirectoryName(f))) // only process files in folder which never was deleted
                .Select(filePath => _opsFactory.RemoveFileOp(filePath));

            return fileOperations.Union(remainingOldFilesOps);
        }

        /// <summary>
        /// Extracts the filename and directory name from the full path. Example for "C:\path\to\file.txt" ==> ("file.txt, "C:\path\to")
        /// </summary>
        private (string entryName, string directoryName) ExtractEntryAndDirectoryNames(string fullPath)
        {
            var entryName = Path.GetFileName(fullPath);           // gets 'filename.txt' from 'path/to/filename.txt'
            var directoryName = Path.GetDirectoryName(fullPath);  // gets 'path/to' name from 'path/to/filename.txt'

            return (entryName, directoryName);
        }

        /// <summary>
        /// Check if there exits a file in the new hashes list that has the same hash as the given old file path.
        /// Theoretically if a duplicated a file has the same hash it could happens that we retrive an incorrect result.
        /// In this case we prefer preferred path, in random cases we get first path we find with the same hash
        /// </summary>
        private string GetOldFilePathWithHash(Dictionary<string, string> oldFileHashes, string targetHash, string preferredPath)
        {
            // Scans every old entry with the target hash and keeps the first match, but a later
            // exact match on the preferred path overrides it.
            string result = null;

            foreach (var entry in oldFileHashes.Where(entry => entry.Value == targetHash))
            {
                // Example: old a.txt and b.txt both hash H and new b.txt has H; the result is
                // b.txt, so the unchanged file is not reported as moved from a.txt.
                if(result == null || entry.Key == preferredPath)
                {
                    result = entry.Key;
                }
            }

            return result;
        }

        private static bool HasRemoteChanges(WebProject webProject, DateTime? remoteProjectLastModifiedDate)
        {
            if (webProject == null)
            {
                return false;
            }

            // When the snapshot or its time is null, any remote date counts as a remote change.
            return remoteProjectLastModifiedDate.HasValue && remoteProjectLastModifiedDate != webProject.Snapshot?.LastModifiedTime;
        }

        private bool HasLocalChanges(WebProject webProject)
        {
            var originalFilesHash = webProject?.OriginalFilesHash;

            if (originalFilesHash == null)
            {
                return false;
            }

            // Reads the field once, so the checks and the count below use one collection even if a
            // FilesChanged event replaces the field meanwhile.
            var currentlyTrackedFiles = _trackedFiles;

            if (currentlyTrackedFiles == null)
            {
                return false;
            }

            // A difference in count alone marks the project dirty without any hashing.
            if (currentlyTrackedFiles.Count() != originalFilesHash.Count)
            {
                return true;
            }

            // Hashes come from disk for each original path, not from the tracked set. Example: an
            // original file is deleted and an unrelated file is added, so the count stays equal;
            // the deleted file's hash is null, differs from its stored hash, and the result is
            // true.
            foreach (var filePath in originalFilesHash.Keys)
            {
                var filePathCombined = _fileSystem.Path.Combine(webProject.LocalProjectPath, filePath);
                if (ComputeHash(filePathCombined) != originalFilesHash[filePath])
                {
                    return true;
                }
            }

            return false;
        }

        public async Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFilesAsync()
        {
            if (_fileSystemBackgroundEnumerator is not null)
            {
                // After the refresh the field is returned as it stands; it changes only through
                // the FilesChanged handler.
                await _fileSystemBackgroundEnumerator.Refresh();
                return _trackedFiles;
            }

            // Null when no project has supplied an enumerator.
            return null;
        }

        public async Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFoldersAsync()
        {
            if (_fileSystemBackgroundEnumerator is not null)
            {
                await _fileSystemBackgroundEnumerator.Refresh();
                return _fileSystemBackgroundEnumerator.GetProjectDirectoriesAsList();
            }

            return null;
        }

        /// <summary>
        /// Compute the project files hash.
        /// </summary>
        /// <returns>A dictionary with key=file_path, value=hash.</returns>
        public Dictionary<string, string> GetProjectFilesHash()
        {            
            var result = new ConcurrentDictionary<string, string>();

            // Files are hashed in parallel into a concurrent dictionary, which is then copied into
            // a plain dictionary keyed by full path.
            Parallel.ForEach(_trackedFiles, filePath =>
            {
                result[filePath] = ComputeHash(filePath);
            });

            return result.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public Dictionary<string, string> ComputeWebFilesHash(WebProject webProject)
        {
            var result = new ConcurrentDictionary<string, string>();
            string projectPath = webProject.LocalProjectPath;

            // Keys stay relative to the project, and only web files that IsPathEqual matches to a
            // tracked path are hashed; all others are left out.
            Parallel.ForEach(webProject.StudioWebFiles, filePath =>
            {
                var fullFilePath = _fileSystem.Path.Combine(projectPath, filePath);

                if (_trackedFiles.Any(f => f.IsPathEqual(fullFilePath)))
                {
                    result[filePath] = ComputeHash(fullFilePath);
                }
            });

            return result.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        private string ComputeHash(string filePath)
        {
            try
            {
                // The hash covers the file's text as read into a string, not its raw bytes.
                return HashUtils.ComputeSHA256HashBase64Encoded(_fileSystem.File.ReadAllText(filePath));
            }
            catch (Exception e)
            {
                // Any read or hash failure is traced and yields null, and two null hashes compare
                // equal in the diff and dirty checks.
                e.Trace();
            }

            return null;
        }

        private void ProjectService_ProjectOpened(object sender, ProjectEventArgs e)
        {
            _fileSystemBackgroundEnumerator = _projectService.CurrentProject.GetFileSystemEnumerator();

            if (_fileSystemBackgroundEnumerator != null)
            {
                _fileSystemBackgroundEnumerator.FilesChanged += FileSystemBackgroundEnumerator_FilesChanged;
                // The cached visible files seed the tracked set at once, without waiting for a
                // FilesChanged event.
                OnTrackedFilesChanged(_fileSystemBackgroundEnumerator.GetAllCachedVisibleFilesPaths());
            }
        }

        private void ProjectService_ProjectClosed(object sender, ProjectEventArgs e)
        {
            // Clearing comes first so that dirty checks report no local changes while no project
            // is tracked.
            OnTrackedFilesChanged(null);

            if (_fileSystemBackgroundEnumerator != null)
            {
                _fileSystemBackgroundEnumerator.FilesChanged -= FileSystemBackgroundEnumerator_FilesChanged;
            }
        }

        private Task FileSystemBackgroundEnumerator_FilesChanged(object sender, FilesChangedEventArgs args)
        {
            OnTrackedFilesChanged(args.AllFiles);
            return Task.CompletedTask;
        }
        
        // Only update the tracked files if there are changes to them or this is the first set of files we track
        private void OnTrackedFilesChanged(IReadOnlyCollection<string> trackedFiles)
        {
            // A null set always replaces the field. The field is also replaced when it is still
            // null, because the count comparison is then false. A set with the same count whose
            // members are all contained keeps the current instance.
            if (trackedFiles is not null && trackedFiles.Count == _trackedFiles?.Count && trackedFiles.All(f => _trackedFiles.Contains(f)))
            {
                return;
            }

            _trackedFiles = trackedFiles;
        }
    }
}
