/*
 * Copies a workflow project's directory to a new destination on a worker thread and clears
 * read-only flags on the copy. The copy uses the template provider's directory filter and
 * hidden-file predicate. Any failure is traced, the destination directory is deleted, and the
 * error is raised again as a RecoverableException that names the destination.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Shared;
using ExceptionMessages = UiPath.Studio.Plugin.Workflow.LocalizationResources.ExceptionMessages;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public class WorkflowProjectSaveAsService : IWorkflowProjectSaveAsService
    {
        private readonly IFileSystem _fileSystem;

        public WorkflowProjectSaveAsService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public async Task SaveAs(IWorkflowProjectModel source, string destinationDir)
        {
            var sourceDir = source.Directory;
            try
            {
                // Runs on the thread pool so a large copy does not block the caller's thread.
                await Task.Run(() =>
                {
                    _fileSystem.DirectoryCopy(sourceDir, destinationDir,
                        ProjectTemplateProvider.FilterDirectoriesToCopy,
                        ProjectTemplateProvider.IsHiddenFileOrFolder, false);
                    // Clears ReadOnly on everything under the destination so the copied project
                    // can be edited and saved.
                    _fileSystem.DirectoryInfo.FromDirectoryName(destinationDir)
                        .ClearFlagRecursively(FileAttributes.ReadOnly);
                });
            }
            catch (Exception ex)
            {
                ex.Trace("SaveAs");
                // Removes a partly written destination before the wrapped exception is thrown.
                TryDeleteFolderOnError(destinationDir);
                throw new RecoverableException(string.Format(
                    ExceptionMessages.ProjectSaveAsFailed, destinationDir), null, ex);
            }

        }

        /// <summary>
        /// Cleanup failures are only traced, so they never replace the original exception.
        /// </summary>
        private void TryDeleteFolderOnError(string directory)
        {
            try
            {
                _fileSystem.Directory.Delete(directory, true);
            }
            catch (Exception e)
            {
                e.Trace("Save project as: delete destination on error");
            }
        }
    }
}
