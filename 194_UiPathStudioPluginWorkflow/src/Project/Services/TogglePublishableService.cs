/*
 * Marks project files as published or ignored by adding or removing their project-relative paths
 * in the project's ignored-files set. Each public method converts the absolute path to a relative
 * one and wraps the set in a SimpleVirtualFileSystem. All edits go through that wrapper, never the
 * set directly. The overload that takes a WorkflowFileProjectItem only syncs the item's Status
 * from its IsIgnored flag.
 */
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Shared;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public class TogglePublishableService : ITogglePublishableService
    {
        private readonly IFileSystem _fileSystem;

        public TogglePublishableService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }


        public void TogglePublishableItem(IWorkflowProjectModel workflowProjectModel, string filePath)
        {
            // Ignored entries are stored relative to the project directory, so the incoming path
            // has to be made relative before any comparison.
            var relativePath = filePath.MakeRelative(workflowProjectModel.Directory);
            var listOfFiles = workflowProjectModel.IgnoredFiles ?? new System.Collections.Generic.HashSet<string>();
            var virtualFileSystem = GetVfs(listOfFiles);
            // Uses a path-aware comparison, not plain string equality. If a matching entry exists
            // the path is removed, which publishes the file; otherwise it is added, which ignores
            // it.
            if (listOfFiles.Any(a => a.IsPathEqual(relativePath)))
            {
                virtualFileSystem.RemoveFile(relativePath);
            }
            else
            {
                virtualFileSystem.AddFile(relativePath);
            }
        }

        public void TogglePublishableItem(IWorkflowProjectModel workflowProjectModel, WorkflowFileProjectItem item)
        {
            // Changes no ignored entry. It only maps the item's current flag to a status: ignored
            // becomes Excluded and anything else becomes Included.
            item.Status = item.IsIgnored ? EditingStatus.Excluded : EditingStatus.Included;
        }

        public void SetPublishableStatus(IWorkflowProjectModel workflowProjectModel, string filePath,
            EditingStatus status)
        {
            var relativePath = filePath.MakeRelative(workflowProjectModel.Directory);
            var listOfFiles = workflowProjectModel.IgnoredFiles ?? new System.Collections.Generic.HashSet<string>();
            var virtualFileSystem = GetVfs(listOfFiles);

            // An excluded file is listed in the ignored set; an included one is taken out of it.
            if (status == EditingStatus.Excluded)
            {
                virtualFileSystem.AddFile(relativePath);
            }
            else
            {
                virtualFileSystem.RemoveFile(relativePath);
            }
        }

        /// <summary>
        /// Creates a new wrapper on every call, over the given set and the injected file system, so
        /// no wrapper state lasts between calls.
        /// </summary>
        private SimpleVirtualFileSystem GetVfs(System.Collections.Generic.HashSet<string> listOfFiles)
        {
            return new SimpleVirtualFileSystem(listOfFiles, _fileSystem);
        }
    }
}
