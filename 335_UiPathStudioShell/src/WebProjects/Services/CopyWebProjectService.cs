/*
 * Copies a project folder to a new location and removes local files the server no longer lists.
 * CopyAsync saves open documents, checks the source and destination paths, clears any existing
 * destination, copies the tree with CopyDirectoryAsync while skipping .local folders, and then
 * rewrites the copy's project.json. Before an existing file or folder is overwritten or deleted,
 * the extended file system's BeginEdit calls are awaited with the output logger. Deletes that fail
 * with IOException are retried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shell.LocalizationResources;


using UiPath.Studio.Shell.WebProjects.Models;


namespace UiPath.Studio.Shell.WebProjects.Services
{
    internal sealed class CopyWebProjectService : ICopyWebProjectService
    {
        private readonly IDocumentService _documentService;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IExtendedFileSystem _extendedFileSystem;
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;

        private const int DEFAULT_TIMEOUT_MS = 1500;
        /// <summary>
        /// Used only by DeleteFileWithRetry with DEFAULT_TIMEOUT_MS. Three attempts with 1500 ms
        /// pauses between them mean up to 3000 ms of waiting before the last error is rethrown.
        /// </summary>
        private const int DEFAULT_RETRY_COUNT = 3;

        public CopyWebProjectService(
            IDocumentService documentService,
            IOutputLoggerService outputLoggerService,
            IExtendedFileSystem extendedFileSystem,
            System.IO.Abstractions.IFileSystem fileSystem)
        {
            _documentService = documentService;
            _outputLoggerService = outputLoggerService;
            _extendedFileSystem = extendedFileSystem;
            _fileSystem = fileSystem;
        }

        public string GetDefaultProjectsFolder()
        {
            string documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            return _fileSystem.Path.Combine(documentsFolder, "UiPath");
        }

        public async Task CopyAsync(string source, IProjectCopyModel projectCopyModel)
        {
            // Saves open documents first so the copy reads their latest contents from disk.
            await _documentService.SaveAll();

            var destination = _fileSystem.Path.Combine(projectCopyModel.Location, projectCopyModel.Name);

            if (!_fileSystem.Directory.Exists(source))
            {
                throw new DirectoryNotFoundException(
                    string.Format(strings.WebProject_FailedSaveCopy_InvalidSource, source));
            }

            // Checked before the delete below; without it a destination equal to the source, or
            // inside it, would delete or copy into the source itself.
            if (source.IsPathEqual(destination) || source.IsPathBaseOf(destination))
            {
                throw new InvalidOperationException(strings.WebProject_FailedSaveCopy_SameDestination);
            }

            // An existing destination is removed recursively, so no files from an earlier copy
            // survive into the new one.
            if (_fileSystem.Directory.Exists(destination))
            {
                _fileSystem.Directory.Delete(destination, true);
            }

            // The filter flag is passed down the recursion, so a .local folder is skipped at every
            // depth, not only at the root.
            await CopyDirectoryAsync(source, destination, filterOutLocalData: true);

            // Needs a project.json at the root of the copy. Reading it throws if the source had
            // none.
            UpdateCopiedProject(projectCopyModel);
        }

        public async Task CopyDirectoryAsync(string source, string destination, bool filterOutLocalData)
        {
            var sourceDirectory = _fileSystem.DirectoryInfo.FromDirectoryName(source);

            // Creates the destination when it is missing. When it exists, the directory edit hook
            // runs before any file inside it is replaced.
            if (!_fileSystem.Directory.Exists(destination))
            {
                _fileSystem.Directory.CreateDirectory(destination);
            }
            else
            {
                await _extendedFileSystem.BeginEditDirectoryAsync(destination, _outputLoggerService);
            }

            // Copy all the files, overwriting the destination versions if they exist
            foreach (var file in sourceDirectory.GetFiles())
            {
                var targetFilePath = _fileSystem.Path.Combine(destination, file.Name);

                // Only files that already exist at the target go through BeginEditAsync. New files
                // are copied directly.
                if (_fileSystem.File.Exists(targetFilePath))
                {
                    await _extendedFileSystem.BeginEditAsync(targetFilePath, _outputLoggerService);
                }

                file.CopyTo(targetFilePath, overwrite: true);
            }

            // Copy all subdirectories recursively, filtering out the .local ones if required
            foreach (var subDirectory in sourceDirectory.GetDirectories())
            {
                // The != check is an ordinal comparison, so only a folder named exactly .local is
                // skipped and other casings are copied.
                if (!filterOutLocalData || subDirectory.Name != ".local")
                {
                    var destinationSubDirectory = _fileSystem.Path.Combine(destination, subDirectory.Name);

                    await CopyDirectoryAsync(subDirectory.FullName, destinationSubDirectory, filterOutLocalData);
                }
            }
        }

        /// <summary>
        /// Deletes each tracked path that has no path-equal entry in receivedFiles. An empty
        /// received list deletes every tracked file, and a null argument makes the call do nothing.
        /// </summary>
        public async Task DeleteLocalOnlyFilesAsync(IEnumerable<string> trackedLocalFiles, IEnumerable<string> receivedFiles)
        {
            if (trackedLocalFiles == null || receivedFiles == null)
            {
                return;
            }

            foreach (var path in trackedLocalFiles)
            {
                if (!receivedFiles.Any(f => f.IsPathEqual(path)))
                {
                    await _extendedFileSystem.BeginEditAsync(path, _outputLoggerService);
                    DeleteFileWithRetry(path);
                }
            }
        }

        /// <summary>
        /// Calls File.Delete up to DEFAULT_RETRY_COUNT times. Only IOException triggers a retry,
        /// and any other exception leaves at once.
        /// </summary>
        private void DeleteFileWithRetry(string path)
        {
            IOException? lastEx = null;

            for (var i = 0; i < DEFAULT_RETRY_COUNT; i++)
            {
                try
                {
                    _fileSystem.File.Delete(path);
                    return;
                }
                catch (IOException ex)
                {
                    lastEx = ex;
                    if (i < DEFAULT_RETRY_COUNT - 1)
                    {
                        System.Threading.Thread.Sleep(DEFAULT_TIMEOUT_MS);
                    }
                }
            }

            if (lastEx != null)
            {
                throw lastEx;
            }
        }

        /// <summary>
        /// Overwrites only name and description in the copied project.json and keeps its other
        /// properties as parsed. JObject.ToString writes the file back indented.
        /// </summary>
        private void UpdateCopiedProject(IProjectCopyModel projectCopyModel)
        {
            var projectJsonPath = _fileSystem.Path.Combine(projectCopyModel.Location, projectCopyModel.Name, "project.json");
            var projectJsonContent = JObject.Parse(_fileSystem.File.ReadAllText(projectJsonPath));

            projectJsonContent["name"] = projectCopyModel.Name;
            projectJsonContent["description"] = projectCopyModel.Description;

            _fileSystem.File.WriteAllText(projectJsonPath, projectJsonContent.ToString());
        }
    }
}
