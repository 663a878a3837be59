/*
 * Finds untracked files by walking a directory tree and asking the session's item status service
 * about each file. The walk runs as one queued ExecuteAsync call that opens no repository, so it
 * is serialized with other session work. With no current session, the method logs an error and
 * returns an empty sequence. With no root directory, it starts from the source control working
 * folder. Files and directories for which ShouldIgnore returns true are skipped, and an ignored
 * directory prunes its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class GitUnversionedFilesService : IUnversionedFilesService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IGitSourceControl _sourceControl;
        /// <summary>
        /// One options instance is created once and reused for every file's status lookup.
        /// </summary>
        private IGetStatusOptions _getStatusOptions = new GetStatusOptions { CanUseCacheStaging = true };
        public GitUnversionedFilesService(
            IGitSourceControl sourceControl,
            IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _fileSystem = fileSystem;
        }

        public async Task<IEnumerable<FileInfoBase>> GetUnversionedFiles(DirectoryInfoBase rootDir = null)
        {
            var session = _sourceControl.GetCurrentSession();
            if (session == null)
            {
                Trace.TraceError("GetUnversionedFiles: no active session");
                return Enumerable.Empty<FileInfoBase>();
            }

            // If the session has been cancelled, the action does not run and this awaits to null
            // rather than to an empty sequence.
            return await session.ExecuteAsync(() =>
            {
                //if there is no root dir we use the working folder to retrieve all the files
                if (rootDir == null)
                {
                    // Assigning rootDir inside the lambda changes the captured parameter before
                    // the walk starts.
                    rootDir = _fileSystem.DirectoryInfo.FromDirectoryName(_sourceControl.WorkingFolder);
                }

                // The repository working directory is read once and passed to every status lookup.
                var workingDir = session.WorkingDirectory;
                var unversionedFiles = new List<FileInfoBase>();

                void GetUnversionedFilesRecursive(IDirectoryInfo dirInfo)
                {
                    foreach (var file in dirInfo.EnumerateFiles().Where(f => !f.ShouldIgnore()))
                    {
                        var status = session.ItemStatusService.GetItemStatusCore(workingDir, file.FullName, _getStatusOptions);
                        // Only Untracked status is collected. Files with any other status are left
                        // out.
                        if (status == Status.Untracked)
                        {
                            // EnumerateFiles yields IFileInfo, so each file is cast to match the
                            // FileInfoBase result type.
                            unversionedFiles.Add((FileInfoBase)file);
                        }
                    }
                    foreach (var dir in dirInfo.EnumerateDirectories())
                    {
                        if (!dir.ShouldIgnore())
                        {
                            GetUnversionedFilesRecursive(dir);
                        }
                    }
                }

                GetUnversionedFilesRecursive(rootDir);

                return unversionedFiles;
            });
        }
    }
}
