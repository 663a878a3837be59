/*
 * Marks a folder as belonging to a library so the folder edit service applies the library rule.
 * Renaming is then allowed only when the folder contains no ignored file, or when the project can
 * be edited. Construction passes every argument to the base folder item unchanged, including the
 * optional canModify predicate.
 */
using System;

using UiPath.Project.ProjectData;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class WorkflowLibraryFolderProjectItem : WorkflowFolderProjectItem, ILibraryFolderProjectItem
    {
        public WorkflowLibraryFolderProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator,
                                                IExtendedFileSystem fileSystem,
                                                IProjectItem parent,
                                                string path,
                                                IWorkflowFolderItemEditService editService,
                                                Predicate<string> canModify = default) :
                                                base(projectItemEnumerator, fileSystem, parent, path, editService, canModify) { }

        /// <summary>
        /// Passing this object routes the check through the library rule instead of the entry-point
        /// rule.
        /// </summary>
        public bool CanRename() => _editService.CanRename(this);
    }
}
