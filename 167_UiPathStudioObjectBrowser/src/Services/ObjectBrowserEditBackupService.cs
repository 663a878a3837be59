/*
 * Snapshots an object's folder on disk before an edit so the edit can be rolled back.
 * CreateBackupIfNecessary copies the folder into a unique temp folder and records the original
 * file list. RestoreBackup deletes files added since the snapshot and copies back backup files
 * whose write times differ, then discards the backup. DiscardBackup deletes the temp copy. The
 * _hasBackup flag makes restore and discard no-ops when no backup exists, and keeps an existing
 * backup from being retaken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserEditBackupService : IObjectBrowserEditBackupService
    {
        /// <summary>
        /// Lets callers create one backup service per source and model pair, with the remaining
        /// dependencies supplied by the container.
        /// </summary>
        public delegate IObjectBrowserEditBackupService Factory(LibrarySourceModel source, ObjectModel model);

        /// <summary>
        /// Relative path that GenerateBackupFolderName places under the system temp path.
        /// </summary>
        internal const string TempBackupDir = @"UiPath\ObjectEditor";
        private readonly IObjectBrowserShellService _browserService;
        private readonly IFileSystem _fileSystem;
        private readonly ObjectModel _model;
        private readonly IPlatformFileSystemProxy _platformFileSystem;
        private readonly LibrarySourceModel? _source;
        private string? _backupFolder;
        private bool _hasBackup;
        private string? _objectFolder;
        private HashSet<string>? _originalFilesList;

        public ObjectBrowserEditBackupService(
            LibrarySourceModel source,
            ObjectModel model,
            IPlatformFileSystemProxy platformFileSystem,
            IObjectBrowserShellService browserService,
            IFileSystem fileSystem)
        {
            _source = source;
            _model = model;
            _platformFileSystem = platformFileSystem;
            _browserService = browserService;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Generated lazily and then fixed, so the copy, the restore and the delete all use the
        /// same folder.
        /// </summary>
        internal string BackupFolder => _backupFolder ??= GenerateBackupFolderName();

        public async Task CreateBackupIfNecessary()
        {
            // With the platform file system proxy enabled no backup is taken, _hasBackup stays
            // false, and Restore and Discard do nothing.
            if (_platformFileSystem.IsEnabled)
            {
                return;
            }

            if (_hasBackup)
            {
                return;
            }

            try
            {
                _objectFolder = await _browserService.GetObjectPath(_source, _model);
                _fileSystem.DirectoryCopy(_objectFolder, BackupFolder);

                _originalFilesList = GetFileList(_objectFolder).ToHashSet();

                // Set only after both the copy and the file listing succeed. A failure leaves it
                // false, so a later call tries again with the same folder.
                _hasBackup = true;
            }
            catch (Exception exception)
            {
                exception.Trace();
            }
        }

        public void DiscardBackup()
        {
            if (!_hasBackup)
            {
                return;
            }

            // Cleared before deleting, so a failed delete is only traced and not retried, and
            // RestoreBackup becomes a no-op afterwards.
            _hasBackup = false;

            try
            {
                _fileSystem.DirectoryInfo.FromDirectoryName(BackupFolder).DeleteWithReadOnlyContent();
            }
            catch (Exception exception)
            {
                exception.Trace();
            }
        }

        public async Task RestoreBackup()
        {
            if (!_hasBackup)
            {
                return;
            }

            try
            {
                // remove all new files in source folder
                foreach (var file in GetFileList(_objectFolder!).Where(f => !_originalFilesList!.Contains(f)))
                {
                    _fileSystem.File.Delete(file);
                }

                // Backup paths start with BackupFolder, so removing that prefix leaves the
                // relative part. For example, for ".../abc/sub/x.json" with BackupFolder
                // ".../abc", "/sub/x.json" is appended to the object folder.
                var folderLength = BackupFolder.Length;

                foreach (var file in GetFileList(BackupFolder))
                {
                    // Get the absolute destination filepath
                    var dest = _objectFolder + file.Substring(folderLength);

                    var srcFile = _fileSystem.FileInfo.FromFileName(file);

                    // copy only if the file were modified in the meantime
                    if (_fileSystem.FileInfo.FromFileName(dest).LastWriteTime != srcFile.LastWriteTime)
                    {
                        _fileSystem.File.Copy(file, dest, true);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.Trace();
                // The backup is kept when the restore fails partway, so the original files are not
                // lost and a second restore can finish it.
                return;
            }

            DiscardBackup();
        }

        private string GenerateBackupFolderName()
        {
            // A fresh GUID per instance keeps concurrent backups in separate folders.
            var newfolder = Guid.NewGuid().ToString();

            return _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), TempBackupDir, newfolder);
        }

        private IEnumerable<string> GetFileList(string folder)
        {
            // Recursive listing of full paths. The same form is used both for the original set and
            // for later comparisons.
            return _fileSystem.Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories);
        }
    }
}
