/*
 * Project item factory for workflow projects that sends item creation to QA-specific types and
 * otherwise falls back to the base workflow factory. Test projects get a QA root item, and files
 * the mocking service reports as mocks become mock file items. Test case files keep the base item
 * but get a Pro validator, and folders under the Mocks folder become mocking folder items. The
 * fields keep the services the overrides pass on, some of which the base constructor is never
 * given.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.QA.Validation;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.QA.Project
{
    internal class ProWorkflowProjectItemFactory : WorkflowProjectItemFactory, IProWorkflowProjectItemFactory
    {
        private readonly WorkflowFileItemServices _workflowFileItemServices;
        private readonly IWebServiceFileSystem _webServiceFileSystem;
        private readonly IMockingManagementService _mockingManagementService;
        private readonly Func<IErrorsService> _errorsServiceFactory;

        public ProWorkflowProjectItemFactory(
            WorkflowFileItemServices workflowFileItemServices,
            WorkflowProjectModel project,
            HashSet<string> unmodifiablePaths,
            IPackageDependenciesService packagesDependenciesService,
            IProjectService projectService,
            IWorkflowFolderItemEditService folderItemEditService,
            IWebServiceFileSystem webServiceFileSystem,
            IProfile profile,
            IMockingManagementService mockingManagementService,
            Func<IErrorsService> errorsServiceFactory)
            : base(workflowFileItemServices, project, unmodifiablePaths, packagesDependenciesService, folderItemEditService, profile, projectService)
        {
            _workflowFileItemServices = workflowFileItemServices;
            _webServiceFileSystem = webServiceFileSystem;
            _mockingManagementService = mockingManagementService;
            _errorsServiceFactory = errorsServiceFactory;
        }

        /// <summary>
        /// Only projects whose output type is TestProject get the QA root item, which is handed
        /// this factory; every other output type uses the base root item.
        /// </summary>
        public override RootProjectItem CreateRootProjectItem()
        {
            if (_project.OutputType == UiPath.Project.ProjectData.OutputType.TestProject)
            {
                return new QAWorkflowRootProjectItem(_projectItemEnumerator, this, _extendedFileSystem, _project);
            }

            return base.CreateRootProjectItem();
        }

        /// <summary>
        /// The mock check runs first, so a mock path never reaches the base factory. For other
        /// paths the base picks the item type, and only a TestCaseFileProjectItem result is changed
        /// further.
        /// </summary>
        public override FileProjectItem CreateFileProjectItem(IProjectItem parent, string path)
        {
            if (_mockingManagementService.IsMock(path))
            {
                return new MockFileProjectItem(_workflowFileItemServices, _project, parent, path, _profile, CanModify);
            }

            FileProjectItem fileProjectItem = base.CreateFileProjectItem(parent, path);

            if (fileProjectItem is TestCaseFileProjectItem tcItem)
            {
                // The validator is given as a factory, so it is only built when the lambda is
                // invoked. The lambda captures this file item together with the factory's project,
                // file system, validator and errors services.
                tcItem.SetValidatorFactory(() =>
                {
                    return new ProTestCaseFileProjectItemValidator(fileProjectItem, _projectService, _extendedFileSystem, _projectFileValidatorService, _errorsServiceFactory);
                });
            }

            return fileProjectItem;
        }

        /// <summary>
        /// Always returns a workflow web service item, wiring in the web service file system, file
        /// validator service, errors factory and project service this factory holds.
        /// </summary>
        public override WebServiceProjectItem CreateWebServiceProjectItem(IProjectItem parent, IWebServiceReference projectWebService)
        {
            return new WorkflowWebServiceProjectItem(
                parent,
                _project,
                this,
                projectWebService,
                _webServiceFileSystem,
                _projectFileValidatorService,
                _errorsServiceFactory,
                _projectService);
        }

        /// <summary>
        /// Builds the item for the Mocks folder directly under the project directory; no existence
        /// check is made here.
        /// </summary>
        public FolderProjectItem CreateMocksFolderProjectItem(IProjectItem parent)
        {
            string path = _extendedFileSystem.Path.Combine(_project.Directory, "Mocks");
            return new MockingFolderProjectItem(_projectItemEnumerator, _extendedFileSystem, parent, path, _folderItemEditService, CanModify); ;
        }

        /// <summary>
        /// Paths for which the Mocks folder path IsPathBaseOf become mocking folder items, so
        /// folders under Mocks are created the same way as Mocks itself; all other paths go to the
        /// base factory.
        /// </summary>
        public override FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path)
        {
            if (_extendedFileSystem.Path.Combine(_project.Directory, "Mocks").IsPathBaseOf(path))
            {
                return new MockingFolderProjectItem(_projectItemEnumerator, _extendedFileSystem, parent, path, _folderItemEditService, CanModify);
            }
            else
            {
                return base.CreateFolderProjectItem(parent, path);
            }
        }
    }
}
