/*
 * Keeps a workflow project's metadata in step with file-system events on its items. That metadata
 * covers file-info entries, entry points and the exception-handler setting. Deletes remove the
 * matching metadata. Renames first remap file references, then rewrite paths. Copies clone
 * file-info entries for the new paths. Each handler saves the project only if it changed
 * something, and save errors are traced rather than thrown. Creation events are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using System.IO.Abstractions;
using UiPath.Project;
using Task = System.Threading.Tasks.Task;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal class WorkflowProjectMetadataEventsHandler : IFileSystemEventsService<IProjectItem>
    {
        private readonly IProjectService _projectService;
        private readonly IProjectItemRefactoringsService _refactoringsService;
        private readonly IFileSystem _fileSystem;

        public WorkflowProjectMetadataEventsHandler(IProjectService projectService,
            IProjectItemRefactoringsService refactoringsService, IFileSystem fileSystem)
        {
            _projectService = projectService;
            _refactoringsService = refactoringsService;
            _fileSystem = fileSystem;
        }

        public void OnFileSystemCreated(IProjectItem item, string path)
        {
        }

        public async Task OnFileSystemDeleted(IProjectItem item, string path, bool isFolder)
        {
            // Saves only when the project was editable and a workflow project, which is the only
            // case where DeleteItemFromProject returns true.
            if (DeleteItemFromProject(item))
            {
                await TrySaveProject();
            }
        }

        public async Task OnFileSystemRenamed(IDictionary<string, IProjectItem> renamedItems)
        {
            // Reference remapping runs before the metadata update and happens even when the
            // project cannot be edited.
            await _refactoringsService.RemapFileReferences(renamedItems);

            if (UpdateItemsMedatada(renamedItems))
            {
                await TrySaveProject();
            }
        }

        /// <summary>
        /// Each key is a copied source location and its value is the destination location.
        /// </summary>
        public async Task OnFileSystemCopied(IDictionary<string, string> copiedItems)
        {
            if (!_projectService.CanEditProject())
            {
                return;
            }

            if (!(_projectService.CurrentProject is WorkflowProjectModel workflowProject))
            {
                return;
            }

            // Matches tree nodes whose location is a copied key. Each match is then expanded into
            // its FileProjectItems, so copying a folder covers every file beneath it.
            var copiedFileProjectItems = workflowProject.Root.EnumerateTreeModelItems()
                .Where(i => (i.ProjectItemType == ProjectItemType.File ||
                             i.ProjectItemType == ProjectItemType.Workflow ||
                             i.ProjectItemType == ProjectItemType.Folder) &&
                            copiedItems.ContainsKey(i.Location))
                .SelectMany(i => i.EnumerateTreeModelItems().OfType<FileProjectItem>());

            foreach (FileProjectItem item in copiedFileProjectItems)
            {
                var info = workflowProject.GetFileInfo(item.Location);
                if (info == null)
                {
                    continue;
                }
                // A file copied directly is a key itself. A file inside a copied folder is not, so
                // its destination has to be rebuilt.
                copiedItems.TryGetValue(item.Location, out string copiedItemLocation);
                if (copiedItemLocation == null)
                {
                    var parentCopiedItem = copiedItems.FirstOrDefault(k => k.Key.IsPathBaseOf(item.Location));
                    var relativePathOfParentCopiedItem = item.Location.GetPathRelativeTo(parentCopiedItem.Key);
                    copiedItemLocation = _fileSystem.Path.Combine(parentCopiedItem.Value, relativePathOfParentCopiedItem);
                }

                // Works on a clone so the source file's metadata stays unchanged. The clone is
                // then stored under the destination path relative to the project directory.
                var clonedInfo = info.Clone() as ProjectFileInfo;
                clonedInfo.FileName = copiedItemLocation.GetPathRelativeTo(_projectService.CurrentProject.Directory);
                workflowProject.AddFileInfo(clonedInfo);
            }

            // Re-runs the lazy query. The project is saved if any copied file item matched, even
            // if none of them had file info.
            if (copiedFileProjectItems.Any())
            {
                await TrySaveProject();
            }
        }

        /// <summary>
        /// Each key is the new path and each value is the item. Metadata is looked up by the item's
        /// current Location and then rewritten to the key's path.
        /// </summary>
        private bool UpdateItemsMedatada(IDictionary<string, IProjectItem> modifiedItems)
        {
            if (!_projectService.CanEditProject())
            {
                return false;
            }

            if (!(_projectService.CurrentProject is WorkflowProjectModel workflowProject))
            {
                return false;
            }

            if (workflowProject.ExceptionHandlerWorkflow != null)
            {
                var renamedExceptionHandler = modifiedItems.FirstOrDefault(kv =>
                    kv.Value.Equals(workflowProject.ExceptionHandlerWorkflow));
                // A missing match gives a default pair with a null key, which this check skips.
                if (!renamedExceptionHandler.Key.IsNullOrEmpty())
                {
                    workflowProject.SetExceptionHandler(renamedExceptionHandler.Key);
                }
            }

            foreach (var modifiedItem in modifiedItems)
            {
                var projectItemFileName = modifiedItem.Key;
                var projectItemInfo = workflowProject.GetFileInfo(modifiedItem.Value.Location);
                if (projectItemInfo != null)
                {
                    // New paths inside the project directory are stored relative to it; paths
                    // outside it are kept as given.
                    if (workflowProject.Directory.IsPathBaseOf(projectItemFileName))
                    {
                        projectItemFileName = projectItemFileName.GetPathRelativeTo(workflowProject.Directory);
                    }

                    projectItemInfo.FileName = projectItemFileName;

                    // Keep the entry in EntryPoints
                    var entryPointFileName = modifiedItem.Value.Location.GetPathRelativeTo(workflowProject.Directory);
                    var entryPointInfo = workflowProject.GetEntryPoint(entryPointFileName);
                    if (entryPointInfo != null)
                    {
                        entryPointInfo.FilePath = projectItemFileName;
                    }
                }

            }

            // Returns true whenever the project was editable, so a rename always triggers a save
            // even if no metadata matched.
            return true;
        }

        private bool DeleteItemFromProject(IProjectItem item)
        {
            if (!_projectService.CanEditProject())
            {
                return false;
            }

            if (!(_projectService.CurrentProject is WorkflowProjectModel workflowProject))
            {
                return false;
            }

            // If the deleted item is the exception-handler workflow, the handler setting is
            // cleared.
            if (workflowProject.ExceptionHandlerWorkflow?.Equals(item) == true)
            {
                workflowProject.ExceptionHandlerWorkflow = null;
            }

            // Collects every file under the deleted item, so deleting a folder clears metadata for
            // all of its contents.
            var projectItemLocationsToBeDeleted = item.EnumerateTreeModelItems().OfType<FileProjectItem>().Select(pi => pi.Location);
            var projectFileInfosToDelete = projectItemLocationsToBeDeleted
                .Select(p => workflowProject.GetFileInfo(p))
                .Where(m => m != null);

            // Entry points are removed for every collected path. File-info entries are removed
            // only for paths that have one.
            foreach (var projectItemPath in projectItemLocationsToBeDeleted)
            {
                workflowProject.RemoveEntryPoint(projectItemPath);
            }

            foreach (var metadata in projectFileInfosToDelete)
            {
                workflowProject.InternalProject.DesignOptions.FileInfoCollection.Remove(metadata);
            }

            return true;
        }

        /// <summary>
        /// Any save failure is traced and swallowed, so it never escapes a file-system event
        /// handler.
        /// </summary>
        private async Task TrySaveProject()
        {
            try
            {
                await _projectService.SaveAsync(_projectService.CurrentProject);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }
    }
}
