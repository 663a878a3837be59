/*
 * Reflects deletions and file renames in the current project's IgnoredFiles set, which is wrapped
 * in a SimpleVirtualFileSystem. The project is saved only when that set actually changed. Both
 * handlers do nothing unless the current project is of type T. They rebase absolute paths on the
 * project directory before touching the set. UpdateVirtualFileSystem takes a snapshot, runs the
 * change, saves if the snapshot differs and then clears it, so each event is a self-contained
 * before-and-after check. Creating and copying leave the set untouched.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using System;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal class ProjectFileSystemEventsHandler<T> : IFileSystemEventsService<IProjectItem>
        where T : IWorkflowProjectModel
    {
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;

        public ProjectFileSystemEventsHandler(IProjectService projectService, IFileSystem fileSystem)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;
        }

        public void OnFileSystemCreated(IProjectItem item, string path)
        {
            // no need to change the virtual file system, files are added as they are being accessed
        }

        public async Task OnFileSystemDeleted(IProjectItem item, string path, bool isFolder)
        {
            if (_projectService.CurrentProject is T currentProject)
            {
                // The path is made relative to the project directory before it is matched against
                // the entries in the set.
                path = path.GetPathRelativeTo(currentProject.Directory);

                await UpdateVirtualFileSystem(currentProject,
                    vfs =>
                    {
                        if (isFolder)
                        {
                            vfs.RemoveFolder(path);
                        }
                        else
                        {
                            vfs.RemoveFile(path);
                        }
                    });
            }
        }

        public async Task OnFileSystemRenamed(IDictionary<string, IProjectItem> renamedItems)
        {
            if (_projectService.CurrentProject is not T currentProject)
            {
                return;
            }

            await UpdateVirtualFileSystem(
                currentProject,
                vfs =>
                {
                    foreach (var renamedItem in renamedItems)
                    {
                        var oldPath = renamedItem.Value.Location;
                        var newPath = renamedItem.Key;

                        // The folder test uses the new path, so it relies on the item already
                        // sitting there. Folder renames are skipped, so only individual files are
                        // renamed in the set.
                        var isFolder = _fileSystem.Directory.Exists(newPath);

                        if (!isFolder)
                        {
                            oldPath = oldPath.GetPathRelativeTo(currentProject.Directory);
                            newPath = newPath.GetPathRelativeTo(currentProject.Directory);
                            vfs.RenameFile(oldPath, newPath);
                        }
                    }
                });
        }
        public Task OnFileSystemCopied(IDictionary<string, string> copiedItems)
        {
            // no need to change the virtual file system, files are added as they are being accessed
            return Task.CompletedTask;
        }

        private async Task UpdateVirtualFileSystem(T currentProject, Action<SimpleVirtualFileSystem> action)
        {
            var vfs = GetVfs(currentProject.IgnoredFiles);
            vfs.CreateSnapshot();

            action(vfs);

            // The comparison with == true means only a true result triggers a save; any other
            // result skips it.
            if (vfs.HasChangedSinceLastSnapshot() == true)
            {
                await SaveProject(currentProject);
            }

            // The snapshot is cleared only after the save. If the action or the save throws, this
            // line is not reached and the snapshot is left in place.
            vfs.ClearSnapshot();
        }

        /// <summary>
        /// A new wrapper is created for every event from the given set and the injected file
        /// system.
        /// </summary>
        private SimpleVirtualFileSystem GetVfs(HashSet<string> listOfFiles)
        {
            return new SimpleVirtualFileSystem(listOfFiles, _fileSystem);
        }

        private async Task SaveProject(T project)
        {
            await _projectService.SaveAsync(project);
        }
    }
}
