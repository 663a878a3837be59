/*
 * Marks a workflow file as belonging to a library so the edit service applies the library rule.
 * Renaming is therefore blocked for ignored files unless the project is editable, and the file can
 * never be set as main. Construction passes everything to the base workflow file item unchanged.
 */
using System;

using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class WorkflowLibraryFileProjectItem : WorkflowFileProjectItem, ILibraryFileProjectItem
    {
        public WorkflowLibraryFileProjectItem(WorkflowFileItemServices workflowFileItemServices,
                                       WorkflowProjectModel workflowProject,
                                       IProjectItem parent,
                                       string filePath,
                                       IProfile profile,
                                       Predicate<string> canModify = default)
                                       : base(workflowFileItemServices, workflowProject, parent, filePath, profile, canModify) { }


        /// <summary>
        /// Passing this object lets the edit service see it as an ILibraryFileProjectItem and
        /// choose the library rule.
        /// </summary>
        public bool CanRename() => _editService.CanRename(this);

        /// <summary>
        /// Library files never become the entry point, whatever the edit service allows.
        /// </summary>
        public override bool CanSetAsMain => false;
    }
}
