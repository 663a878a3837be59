/*
 * Keeps an in-memory snapshot of a directory tree, built on a background task, and answers
 * directory and file queries from it. When no snapshot is installed, directory and file queries
 * read the disk directly. FireRefreshInternal cancels any running scan and starts a new one. Its
 * result is either installed as current, raising FilesChanged with the added and deleted visible
 * files, or kept as a pending snapshot. PushRefresh produces a pending snapshot, and the next
 * FireRefresh installs it without rescanning. Scans start from the root given to Setup, and Clear
 * cancels scanning and drops both snapshots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.App.FileSystem;

namespace UiPath.Studio.App.Desktop.FileSystem
{
    public sealed class FileSystemBackgroundEnumerator : IFileSystemBackgroundEnumerator
    {
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Root that each scan starts from. It is also left out of GetProjectDirectoriesAsList.
        /// </summary>
        private string _rootDirectory;
        /// <summary>
        /// Snapshot that queries are answered from. Null means nothing is installed, so
        /// GetDirectories and GetFiles go to the disk.
        /// </summary>
        private FileSystemSnapshot _currentSnapshot;
        /// <summary>
        /// Result of a PushRefresh scan, waiting for the next FireRefresh to install it.
        /// </summary>
        private FileSystemSnapshot _pendingSnapshot;

        /// <summary>
        /// Belongs to the most recent scan. Each refresh cancels it and replaces it, and Clear
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Starts completed, so awaiting it before any refresh returns at once.
        /// </summary>
        public Task Task { get; private set; } = Task.CompletedTask;

        public FileSystemBackgroundEnumerator(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void Setup(string rootDirectory)
        {
            _rootDirectory = rootDirectory;
            // Clearing here stops snapshots built for the previous root from being served.
            Clear();
        }

        public event AsyncEventHandler<FilesChangedEventArgs> FilesChanged;

        public void Clear()
        {
            // A cancelled scan stops entering directories and does not install its result.
            _cts?.Cancel();
            _pendingSnapshot = null;
            _currentSnapshot = null;
        }

        public void FireRefresh()
        {
            FireRefreshInternal();
        }

        public IReadOnlyCollection<IDirectoryInfo> GetDirectories(string directory)
        {
            // A directory missing from an installed snapshot yields an empty collection, not a
            // disk read. The disk is used only when no snapshot exists.
            return _currentSnapshot?.GetDirectories(directory) ?? GetDirectoriesSync(directory);
        }

        public IReadOnlyCollection<IFileInfo> GetFiles(string directory)
        {
            return _currentSnapshot?.GetFiles(directory) ?? GetFilesSync(directory);
        }

        /// <summary>
        /// Unlike GetFiles, this never falls back to the disk; it returns empty until a snapshot is
        /// installed.
        /// </summary>
        public IReadOnlyCollection<string> GetAllCachedVisibleFilesPaths()
        {
            // snapshot contains only the visible files and directories
            return _currentSnapshot?.GetAllVisibleFiles() ?? Array.Empty<string>();
        }

        public IReadOnlyCollection<string> GetProjectDirectoriesAsList()
        {
            // Trailing separators are trimmed on both sides, so "C:\proj\" and "C:\proj" compare
            // equal and the root itself is omitted.
            var root = _rootDirectory?.TrimEnd('\\', '/');
            return _currentSnapshot?.GetAllDirectories().Where(d => d.TrimEnd('\\', '/') != root).ToArray() ?? Array.Empty<string>();
        }

        public void PushRefresh()
        {
            // The result is parked as pending, and FilesChanged is not raised.
            FireRefreshInternal(setCurrent: false);
        }

        /// <summary>
        /// Awaits the task that FireRefresh just assigned, so it completes after the snapshot is
        /// installed and the FilesChanged handlers finish.
        /// </summary>
        public async Task Refresh()
        {
            FireRefresh();
            await Task;
        }

        /// <summary>
        /// On failure the error is traced and the directory gets no files entry, so its files read
        /// as empty.
        /// </summary>
        private static void AddFiles(IDirectoryInfo directory, FileSystemSnapshot newSnapshot, string dirPath)
        {
            try
            {
                var files = directory.GetFiles();
                newSnapshot.SetFiles(dirPath, files);
            }
            catch (Exception e)
            {
                e.Trace($"FileSystemBackgroundEnumerator: cannot enumerate files: {dirPath}");
            }
        }

        /// <summary>
        /// On failure it returns an empty array, so the walk does not descend further. The
        /// directory also gets no entry and is left out of GetAllDirectories.
        /// </summary>
        private static IDirectoryInfo[] AddFolders(IDirectoryInfo directory, FileSystemSnapshot newSnapshot, string dirPath)
        {
            var subDirectories = Array.Empty<IDirectoryInfo>();

            try
            {
                subDirectories = directory.GetDirectories();
                newSnapshot.SetDirectories(dirPath, subDirectories);
            }
            catch (Exception e)
            {
                e.Trace($"FileSystemBackgroundEnumerator: cannot enumerate directories {dirPath}");
            }

            return subDirectories;
        }

        /// <summary>
        /// Returns null when the attributes cannot be read, leaving the caller to decide how to
        /// treat an unknown state.
        /// </summary>
        private static bool? IsHidden(IDirectoryInfo directory)
        {
            try
            {
                return directory.Attributes.HasFlag(FileAttributes.Hidden);
            }
            catch (Exception e)
            {
                e.Trace($"FileSystemBackgroundEnumerator: cannot read directory attributes: {directory.FullName}");
            }

            return null;
        }

        private static bool TryGetFullPath(IDirectoryInfo directory, out string dirPath)
        {
            dirPath = null;

            try
            {
                dirPath = directory.FullName;
                return true;
            }
            catch (Exception e)
            {
                e.Trace($"FileSystemBackgroundEnumerator: cannot read directory name");
            }

            return false;
        }

        /// <summary>
        /// Depth-first recursive walk from the root. Each visible, readable directory records its
        /// files and subdirectories under its full path. On cancellation the remaining directories
        /// are skipped and a partial snapshot is returned for the caller to discard.
        /// </summary>
        private FileSystemSnapshot ExecuteRefreshInternal(CancellationToken ct)
        {
            var newSnapshot = new FileSystemSnapshot();

            void EnumerateDirectory(IDirectoryInfo directory)
            {
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                // skip path on error
                if (!TryGetFullPath(directory, out string dirPath))
                {
                    return;
                }

                // skip hidden on error
                if (IsHidden(directory) != false)
                {
                    return;
                }

                AddFiles(directory, newSnapshot, dirPath);

                var subDirectories = AddFolders(directory, newSnapshot, dirPath);

                foreach (var sub in subDirectories)
                {
                    EnumerateDirectory(sub);
                }
            }

            EnumerateDirectory(_fileSystem.DirectoryInfo.New(_rootDirectory));

            return newSnapshot;
        }

        private void FireRefreshInternal(bool setCurrent = true)
        {
            // Cancelling the previous scan first means an older scan finishing late cannot install
            // its result over this one's.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            var ct = _cts.Token;

            Task = Task.Run(async () =>
            {
                try
                {
                    // Read once so the check and the install use the same snapshot.
                    var pendingSnapshot = _pendingSnapshot;

                    // A pushed snapshot is shown as is, without rescanning. Disk changes made
                    // after PushRefresh appear only on a later refresh.
                    if (setCurrent && pendingSnapshot != null)
                    {
                        await SetCurrentSnapshotAsync(pendingSnapshot);
                        _pendingSnapshot = null;
                        return;
                    }

                    var newSnapshot = ExecuteRefreshInternal(ct);

                    // A cancelled scan's partial result is dropped, leaving the current and
                    // pending snapshots untouched.
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    if (setCurrent)
                    {
                        await SetCurrentSnapshotAsync(newSnapshot);
                        _pendingSnapshot = null;
                    }
                    else
                    {
                        _pendingSnapshot = newSnapshot;
                    }
                }
                catch (Exception e)
                {
                    // Errors, including those thrown by FilesChanged handlers, are traced and not
                    // rethrown, so awaiting Task does not fault.
                    e.Trace("FileSystemBackgroundEnumerator: FireRefreshInternal");
                }
            });
        }

        private async Task SetCurrentSnapshotAsync(FileSystemSnapshot newSnapshot)
        {
            // On the first install, NewFiles and DeletedFiles are empty and only AllFiles is
            // filled. Later, old {a,b} and new {b,c} give NewFiles {c} and DeletedFiles {a}.
            var hadPreviousSnapshot = _currentSnapshot != null;

            var oldFiles = GetAllCachedVisibleFilesPaths();
            var newFiles = newSnapshot?.GetAllVisibleFiles() ?? Array.Empty<string>();

            var filesChangedArgs = new FilesChangedEventArgs
            {
                AllFiles = newFiles,
                NewFiles = hadPreviousSnapshot ? newFiles.Except(oldFiles).ToArray() : Array.Empty<string>(),
                DeletedFiles = hadPreviousSnapshot ? oldFiles.Except(newFiles).ToArray() : Array.Empty<string>()
            };

            // Installed before raising the event, so handlers that query this enumerator see the
            // new state.
            _currentSnapshot = newSnapshot;

            // With no subscribers, a completed task is awaited instead.
            await (FilesChanged?.InvokeAsync(this, filesChangedArgs) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Used only when no snapshot is installed. Exceptions from the disk read reach the caller.
        /// </summary>
        private IDirectoryInfo[] GetDirectoriesSync(string directory)
        {
            return _fileSystem.DirectoryInfo.New(directory).GetDirectories();
        }

        private IFileInfo[] GetFilesSync(string directory)
        {
            return _fileSystem.DirectoryInfo.New(directory).GetFiles();
        }
    }
}
