/*
 * Project item factory for library projects that keeps all of the base library behavior and adds
 * creation of the mocks folder item. Its constructor forwards every argument except the mocking
 * service to the library base factory. The mocks folder path is the project directory combined
 * with the mocks folder name constant. The item is built from the base class's enumerator, file
 * system, folder edit service and CanModify check.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;

namespace UiPath.Studio.Plugin.Workflow.QA.Project
{
    internal class ProWorkflowLibraryProjectItemFactory : WorkflowLibraryProjectItemFactory, IProWorkflowProjectItemFactory
    {
        private readonly IMockingManagementService _mockingManagementService;

        public ProWorkflowLibraryProjectItemFactory(
            WorkflowFileItemServices workflowFileItemServices,
            LibraryProjectModel project,
            HashSet<string> unmodifiablePaths,
            IPackageDependenciesService packagesDependenciesService,
            IWebServiceFileSystem webServiceFileSystem,
            IWorkflowFolderItemEditService folderItemEditService,
            Func<IErrorsService> errorsServiceFactory,
            IProfile profile,
            IProjectService projectService,
            IMockingManagementService mockingManagementService)
            : base(workflowFileItemServices, project, unmodifiablePaths, packagesDependenciesService, webServiceFileSystem, folderItemEditService, errorsServiceFactory, profile, projectService)
        {
            _mockingManagementService = mockingManagementService;
        }

        /// <summary>
        /// Builds the item for the mocks folder directly under the project root, hung from the
        /// parent the caller supplies; no check is made here that the folder exists.
        /// </summary>
        public FolderProjectItem CreateMocksFolderProjectItem(IProjectItem parent)
        {
            string path = _extendedFileSystem.Path.Combine(_project.Directory, Mocking.Project.ProWorkflowProjectConstants.MocksFolderName);
            return new MockingFolderProjectItem(_projectItemEnumerator, _extendedFileSystem, parent, path, _folderItemEditService, CanModify);
        }
    }
}
