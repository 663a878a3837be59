/*
 * Tracks the open project's visible files through the file system enumerator that the project
 * service provides, and compares them with the hashes and folders stored on a WebProject. The
 * comparison shows whether local or remote copies changed, and it builds an ordered list of bulk
 * update operations. Project open and update events attach the enumerator and load its cached
 * files into _trackedFiles, while close and updating events clear that set. Each hash is the
 * base64 SHA-256 of a file's text, and a failed read yields null. Folders are diffed as sets and
 * files by content hash; folder additions come first and folder removals last.
 */
using System.IO.Abstractions;
using System.Security.Cryptography;

using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.WebProjects.Models;

namespace UiPath.Studio.WebProjects.Services
{
    internal sealed class WebProjectChangesTracker : IWebProjectChangesTracker
    {
        /// <summary>
        /// Assigned on every project open or update; the GetFresh methods return null until it is
        /// set.
        /// </summary>
        private IFileSystemBackgroundEnumerator _fileSystemBackgroundEnumerator;
        private ProjectBulkUpdateOperationFactory _opsFactory = new ProjectBulkUpdateOperationFactory();
        /// <summary>
        /// Full paths of visible project files, null while no project is open; replaced only when
        /// the incoming set differs.
        /// </summary>
        private IReadOnlyCollection<string> _trackedFiles;
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;

        public WebProjectChangesTracker(IProjectService projectService, IFileSystem fileSystem)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;
            // Updated reuses the open handler to fetch the enumerator again, and Updating reuses
            // the close handler, so the old subscription is dropped before the project changes.
            _projectService.ProjectOpened += ProjectService_ProjectOpened;
            _projectService.ProjectUpdated += ProjectService_ProjectOpened;
            _projectService.ProjectClosed += ProjectService_ProjectClosed;
            _projectService.ProjectUpdating += ProjectService_ProjectClosed;
        }

        /// <summary>
        /// Without a remote date no comparison is made, and the result is null rather than a state
        /// with both flags false.
        /// </summary>
        public WebProjectChanges GetChanges(WebProject webProject, DateTime? remoteProjectLastModifiedDate)
        {
            if (!remoteProjectLastModifiedDate.HasValue)
            {
                return null;
            }

            return new WebProjectChanges
            {
                IsLocalDirty = HasLocalChanges(webProject),
                IsRemoteDirty = HasRemoteChanges(webProject, remoteProjectLastModifiedDate)
            };
        }

        /// <summary>
        /// Current hashes are computed now for every tracked file, keyed by full path, so the
        /// stored relative keys must be joined to the root to match.
        /// </summary>
        public async Task<List<ProjectBulkUpdateOperationDto>> GetUpdateOperationsFromDifferences(WebProject webProject)
        {
            // Old keys are relative, so they are joined to the project root to match the tracked paths.
            var oldFileHashes = webProject?.OriginalFilesHash?.ToDictionary(entry => _fileSystem.Path.Combine(webProject.LocalProjectPath, entry.Key), entry => entry.Value);
            var oldFolders = webProject?.OriginalFolders;
            var newFileHashes = _trackedFiles.ToDictionary(filePath => filePath, filePath => ComputeHash(filePath));
            var newFolders = _fileSystemBackgroundEnumerator.GetProjectDirectoriesAsList();
            return await GetUpdateOperations(oldFileHashes, oldFolders, newFileHashes, newFolders, webProject.LocalProjectPath);
        }

        /// <summary>
        /// Takes full paths throughout. For example, old folders {a, a/b, c} and new {c, d} give
        /// one remove for a (a/b is nested in it) and one add for d. The removed set is a lazy
        /// Except, evaluated again by each consumer.
        /// </summary>
        internal async Task<List<ProjectBulkUpdateOperationDto>> GetUpdateOperations(Dictionary<string, string> oldFileHashes, IReadOnlyCollection<string> oldFolders, Dictionary<string, string> newFileHashes, IReadOnlyCollection<string> newFolders, string localProjectPath)
        {
            _opsFactory.Setup(localProjectPath);
            var cleanedRemovedFolders = oldFolders.Except(newFolders);
            var removedFolders = GetRemovedFolderOperations(cleanedRemovedFolders);
            var addedFolders = GetAddFolderOperations(oldFolders, newFolders);
            var fileOperations = GetFileOperations(oldFileHashes, newFileHashes, cleanedRemovedFolders);
            return SortOperations(removedFolders, addedFolders, fileOperations);
        }

        /// <summary>
        /// Ordering by depth creates parents before children, for example x (depth 1) before x/y
        /// (depth 2).
        /// </summary>
        private IOrderedEnumerable<ProjectBulkUpdateOperationDto> GetAddFolderOperations(IReadOnlyCollection<string> oldFolders, IReadOnlyCollection<string> newFolders) => newFolders.Except(oldFolders).Select(_opsFactory.AddFolderOp).OrderBy(op => op.PathDepth);
        /// <summary>
        /// Only the topmost removed folders get an operation, because removing a parent covers its
        /// subfolders.
        /// </summary>
        private IEnumerable<ProjectBulkUpdateOperationDto> GetRemovedFolderOperations(IEnumerable<string> removedFolders) => removedFolders.Where(folder => !IsFolderNestedInRemovedFolder(folder, removedFolders)).Select(_opsFactory.RemoveFolderOp);
        /// <summary>
        /// New folders exist before files are added or moved into them, and folders are removed
        /// only after their files are handled. A file that is both moved and renamed gets a move
        /// carrying its old name, then a rename at the new path.
        /// </summary>
        private static List<ProjectBulkUpdateOperationDto> SortOperations(IEnumerable<ProjectBulkUpdateOperationDto> removeFolderOperations, IOrderedEnumerable<ProjectBulkUpdateOperationDto> addFolderOperations, IEnumerable<ProjectBulkUpdateOperationDto> fileOperations)
        {
            return
            [
                .. addFolderOperations,
                .. fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Remove),
                .. fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Update),
                .. fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Move),
                .. fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Rename),
                .. fileOperations.Where(op => op.Operation == ProjectBulkUpdateOperationType.Add),
                .. removeFolderOperations,
            ];
        }

        /// <summary>
        /// A folder counts as nested when a different removed folder is a base path of it;
        /// comparing against itself is excluded.
        /// </summary>
        internal static bool IsFolderNestedInRemovedFolder(string folder, IEnumerable<string> removedFolders) => removedFolders.Any(f => folder != f && PathExtensions.IsPathBaseOf(f, folder));
        private IEnumerable<ProjectBulkUpdateOperationDto> GetFileOperations(Dictionary<string, string> oldFileHashes, Dictionary<string, string> newFileHashes, IEnumerable<string> removedFolders)
        {
            var operations = new List<ProjectBulkUpdateOperationDto>();
            // Matched entries are removed from this copy, so what remains was deleted. The
            // original stays whole because every new file searches it.
            var oldRemoteFilesClone = new Dictionary<string, string>(oldFileHashes);
            foreach(var (filePath, fileHash) in newFileHashes)
            {
                // A file is matched to an old path by identical content, so a moved file with
                // unchanged content is seen as a move rather than a remove plus an add, unless that
                // old file is still present.
                var oldFilePath = GetOldFilePathWithHash(oldFileHashes, fileHash, filePath);
                // Example: old has a.txt; new has a.txt and an identical b.txt. For b.txt, a.txt
                // matches by hash, but a.txt still exists, so b.txt becomes an add and not a move.
                if (oldFilePath != null && oldFilePath != filePath && newFileHashes.ContainsKey(oldFilePath))
                {
                    oldFilePath = null;
                }
                if (oldFilePath is null)
                {
                    if (oldFileHashes.ContainsKey(filePath)) // existing file has been modified
                    {
                        operations.Add(_opsFactory.UpdateFileOp(filePath));
                        // Marks the old entry as consumed so it is not reported as removed.
                        oldFilePath = filePath;
                    }
                    else // newly added file
                    {
                        operations.Add(_opsFactory.AddFileOp(filePath));
                    }
                }
                else if (oldFilePath != filePath) // existing file has been moved or renamed
                {
                    var (newName, newDirectory) = ExtractEntryAndDirectoryNames(filePath);
                    var (oldName, oldDirectory) = ExtractEntryAndDirectoryNames(oldFilePath);
                    // The move and rename checks are independent, so one file can produce both
                    // operations.
                    if (oldDirectory != newDirectory) // file has been moved
                    {
                        operations.Add(_opsFactory.MoveFileOp(oldName, oldFilePath, filePath));
                    }
                    if (newName != oldName) // file has been renamed
                    {
                        operations.Add(_opsFactory.RenameFileOp(oldName, newName, filePath));
                    }
                }

                // Unchanged files match their own path, skip every branch above, and are only
                // cleared from the copy here.
                if (oldFilePath != null)
                {
                    oldRemoteFilesClone.Remove(oldFilePath);
                }
            }

            // files in the old file hashes that were not processed are considered deleted
            var remainingFiles = oldRemoteFilesClone.Keys.Where(f => !removedFolders.Contains(Path.GetDirectoryName(f))).Select(filePath => _opsFactory.RemoveFileOp(filePath));
            // Files whose directory is a removed folder get no remove operation, since the folder
            // removal covers them.
            return operations.Union(remainingFiles);
        }

        private (string entryName, string directoryName) ExtractEntryAndDirectoryNames(string fullPath) => (Path.GetFileName(fullPath), Path.GetDirectoryName(fullPath));

        /// <summary>
        /// Returns the first old path with the target hash in enumeration order, unless
        /// preferredPath also has that hash. For example, with {x/a: H, y/a: H} and preferred y/a,
        /// the result is y/a; null means no old file has that content.
        /// </summary>
        private string GetOldFilePathWithHash(Dictionary<string, string> oldFileHashes, string targetHash, string preferredPath)
        {
            string selectedPath = null;
            foreach (var entry in oldFileHashes.Where(entry => entry.Value == targetHash))
            {
                // Prioritize matching the exact preferredPath, if it exists
                if (selectedPath == null || entry.Key == preferredPath)
                {
                    selectedPath = entry.Key;
                }
            }
            return selectedPath;
        }

        /// <summary>
        /// Any difference counts, earlier or later. A missing snapshot paired with a known date
        /// reports a change.
        /// </summary>
        private static bool HasRemoteChanges(WebProject webProject, DateTime? remoteProjectLastModifiedDate)
        {
            if (webProject is null)
            {
                return false;
            }

            return remoteProjectLastModifiedDate.HasValue &&
                   remoteProjectLastModifiedDate != webProject.Snapshot?.LastModifiedTime;
        }

        /// <summary>
        /// A differing file count answers quickly. Otherwise every original relative key is joined
        /// to the root and rehashed. A missing or unreadable file hashes to null, which counts as
        /// changed unless the stored hash is also null.
        /// </summary>
        private bool HasLocalChanges(WebProject webProject)
        {
            var originalFileHashes = webProject?.OriginalFilesHash;
            if (originalFileHashes is null)
            {
                return false;
            }

            var trackedProjectFiles = _trackedFiles;
            if (trackedProjectFiles is null)
            {
                return false;
            }

            if (trackedProjectFiles.Count() != originalFileHashes.Count)
            {
                return true;
            }

            foreach (var file in originalFileHashes.Keys)
            {
                var fullFilePath = _fileSystem.Path.Combine(webProject.LocalProjectPath, file);
                if (ComputeHash(fullFilePath) != originalFileHashes[file])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the field after the refresh. It is updated only through the FilesChanged
        /// handler, never by this method directly.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFilesAsync()
        {
            if (_fileSystemBackgroundEnumerator == null)
            {
                return null;
            }

            await _fileSystemBackgroundEnumerator.Refresh();
            return _trackedFiles;
        }

        public async Task<IReadOnlyCollection<string>> GetFreshTrackedProjectFoldersAsync()
        {
            if (_fileSystemBackgroundEnumerator == null)
            {
                return null;
            }

            await _fileSystemBackgroundEnumerator.Refresh();
            return _fileSystemBackgroundEnumerator.GetProjectDirectoriesAsList();
        }

        /// <summary>
        /// Keys are relative to the project root, the form that HasLocalChanges and
        /// GetUpdateOperationsFromDifferences later join back to the root. Hashing runs in parallel
        /// into a concurrent dictionary, which is then copied to a plain one.
        /// </summary>
        public Dictionary<string, string> GetProjectFilesHash(string localProjectPath)
        {
            var result = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

            Parallel.ForEach(_trackedFiles, filePath =>
            {
                var relativeFilePath = filePath.MakeRelative(localProjectPath);
                result[relativeFilePath] = ComputeHash(filePath);
            });

            return result.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Only web files that are also tracked get a hash, with keys kept exactly as listed. Each
        /// file is checked by a path-equality scan over all tracked files.
        /// </summary>
        public Dictionary<string, string> ComputeWebFilesHash(WebProject webProject)
        {
            var projectPath = webProject.LocalProjectPath;

            var result = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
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

        /// <summary>
        /// The hash covers the file's decoded text, not its raw bytes. Any exception is traced and
        /// turned into null, so unreadable files compare as null.
        /// </summary>
        private string ComputeHash(string filePath)
        {
            try
            {
                return HashUtils.ComputeSHA256HashBase64Encoded(_fileSystem.File.ReadAllText(filePath));
            }
            catch (Exception e)
            {
                e.Trace();
                return null;
            }
        }

        /// <summary>
        /// When the project has no enumerator, _trackedFiles is left as it was.
        /// </summary>
        private void ProjectService_ProjectOpened(object sender, ProjectEventArgs e)
        {
            _fileSystemBackgroundEnumerator = _projectService.CurrentProject.GetFileSystemEnumerator();
            if (_fileSystemBackgroundEnumerator != null)
            {
                _fileSystemBackgroundEnumerator.FilesChanged += FileSystemBackgroundEnumerator_FilesChanged;
                var files = _fileSystemBackgroundEnumerator.GetAllCachedVisibleFilesPaths();
                OnTrackedFilesChanged(files);
            }
        }

        /// <summary>
        /// Only the subscription is dropped; the enumerator reference stays assigned.
        /// </summary>
        private void ProjectService_ProjectClosed(object sender, ProjectEventArgs e)
        {
            OnTrackedFilesChanged(trackedFiles: null);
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

        /// <summary>
        /// The assignment is skipped when the count matches and every file is already present. A
        /// null set is always assigned.
        /// </summary>
        private void OnTrackedFilesChanged(IReadOnlyCollection<string> trackedFiles)
        {
            if (trackedFiles != null && trackedFiles.Count == _trackedFiles?.Count && trackedFiles.All(f => _trackedFiles.Contains(f)))
            {
                return;
            }

            _trackedFiles = trackedFiles;
        }
    }
}
