/*
 * Builds the project tree items for a workflow project: the root, folders and files, with files
 * whose metadata marks them as test cases getting a dedicated item type. Each folder and file item
 * receives the CanModify delegate, which checks a location against the set of locked paths given
 * at construction. Entries ending in an asterisk lock a path and everything under it. The edit and
 * validation services come from the WorkflowFileItemServices bundle, while the enumerator, file
 * system and project are inherited fields of the base factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;
using FileProjectItem = UiPath.Studio.App.Desktop.ProjectItems.FileProjectItem;
using FolderProjectItem = UiPath.Studio.App.Desktop.ProjectItems.FolderProjectItem;
using RootProjectItem = UiPath.Studio.App.Desktop.ProjectItems.RootProjectItem;
using ProjectItemFactoryBase = UiPath.Studio.App.Desktop.ProjectItems.ProjectItemFactoryBase<UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes.WorkflowProjectModel>;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project
{
    public class WorkflowProjectItemFactory : ProjectItemFactoryBase, IWorkflowProjectItemFactory
    {
        private readonly WorkflowFileItemServices _workflowFileItemServices;
        /// <summary>
        /// Locked locations; an entry ending in '*' also covers everything beneath it, as
        /// TryCheckChildren shows.
        /// </summary>
        private readonly HashSet<string> _unmodifiablePaths;
        protected readonly IWorkflowFolderItemEditService _folderItemEditService;
        protected readonly IWorkflowFileItemEditService _fileItemEditService;
        protected readonly IProjectFileValidatorService _projectFileValidatorService;
        protected readonly IProfile _profile;
        protected readonly IExperimentalFeaturesService _experimentalFeaturesService;
        protected readonly IProjectService _projectService;

        public WorkflowProjectItemFactory(WorkflowFileItemServices workflowFileItemServices, WorkflowProjectModel project,
            HashSet<string> unmodifiablePaths, IPackageDependenciesService packagesDependenciesService,
            IWorkflowFolderItemEditService folderItemEditService, IProfile profile, IProjectService projectService)
            : base(workflowFileItemServices.ExtendedFileSystem, packagesDependenciesService, projectService, project)
        { 
            _workflowFileItemServices = workflowFileItemServices;
            _unmodifiablePaths = unmodifiablePaths;
            _folderItemEditService = folderItemEditService;
            _fileItemEditService = workflowFileItemServices.EditService;
            _projectFileValidatorService = workflowFileItemServices.ProjectFileValidatorService;
            _profile = profile;
            _projectService = projectService;
        }

        public override RootProjectItem CreateRootProjectItem()
        {
            return new WorkflowRootProjectItem(_projectItemEnumerator, this, _extendedFileSystem, _project);
        }

        public override FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path)
        {
            return new WorkflowFolderProjectItem(_projectItemEnumerator, _extendedFileSystem, parent, path, _folderItemEditService, CanModify);
        }

        public override FileProjectItem CreateFileProjectItem(IProjectItem parent, string path)
        {
            // The project's file metadata decides the item type. A TestCaseFileInfo result is
            // handed to the test case item; anything else, including null, yields a plain workflow
            // file item.
            var info = _project.GetFileInfo(path);
            if (info is TestCaseFileInfo)
            {
                return new TestCaseFileProjectItem(_workflowFileItemServices, _project, parent, path, (TestCaseFileInfo)info, _projectService, _profile, CanModify);
            }

            return new WorkflowFileProjectItem(_workflowFileItemServices, _project, parent, path, _profile, CanModify);
        }

        protected bool CanModify(string location)
        {
            // A location is modifiable only when no entry matches it, so an empty set makes every
            // location modifiable.
            return !_unmodifiablePaths.Any(path => path.IsPathEqual(location) || TryCheckChildren(path, location));
        }

        private bool TryCheckChildren(string path, string location)
        {
            // Entries without a trailing '*' lock only the exact path, which the caller has
            // already compared.
            if (!path.EndsWith("*"))
            {
                return false;
            }
            // TrimEnd removes every trailing '*', so 'Data\*' becomes 'Data\'. That value is then
            // checked against the location with both IsPathEqual and IsPathBaseOf.
            path = path.TrimEnd('*');
            return path.IsPathEqual(location) || path.IsPathBaseOf(location);
        }
    }
}
