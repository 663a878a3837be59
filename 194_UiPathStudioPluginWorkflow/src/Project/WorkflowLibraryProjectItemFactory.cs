/*
 * Creates the project tree items for a library project. It is exported under three factory
 * contracts, so the same type answers generic, workflow and library item factory lookups. A file
 * whose project file info is test case info becomes a test case item, and every other file becomes
 * a library file item. Folders and web service references get library-specific item types.
 * Project, profile, edit rules and other shared state come from the base factory; this class adds
 * only the web service file system and an errors service factory, and only web service items use
 * them.
 */
using System;
using System.Collections.Generic;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    [Export4(typeof(IProjectItemFactory))]
    [Export4(typeof(IWorkflowProjectItemFactory))]
    [Export4(typeof(ILibraryProjectItemFactory))]
    internal class WorkflowLibraryProjectItemFactory
        : WorkflowProjectItemFactory, ILibraryProjectItemFactory
    {
        /// <summary>
        /// Passed to the base constructor and also kept here, because the file item constructors
        /// below need it.
        /// </summary>
        protected readonly WorkflowFileItemServices WorkflowFileItemServices;
        private readonly IWebServiceFileSystem _webServiceFileSystem;
        /// <summary>
        /// A factory rather than an instance; it is handed unchanged to each web service item.
        /// </summary>
        private readonly Func<IErrorsService> _errorsServiceFactory;

        public WorkflowLibraryProjectItemFactory(WorkflowFileItemServices workflowFileItemServices,
            LibraryProjectModel project,
            HashSet<string> unmodifiablePaths,
            IPackageDependenciesService packagesDependenciesService,
            IWebServiceFileSystem webServiceFileSystem,
            IWorkflowFolderItemEditService folderItemEditService,
            Func<IErrorsService> errorsServiceFactory,
            IProfile profile,
            IProjectService projectService)
            : base(workflowFileItemServices, project, unmodifiablePaths, packagesDependenciesService, folderItemEditService, profile, projectService)
        {
            WorkflowFileItemServices = workflowFileItemServices;
            _webServiceFileSystem = webServiceFileSystem;
            _errorsServiceFactory = errorsServiceFactory;
        }

        public override FileProjectItem CreateFileProjectItem(IProjectItem parent, string path)
        {
            // The item type depends on the project's file info for the path, not on the file name.
            if (_project.GetFileInfo(path) is TestCaseFileInfo testCaseFileInfo)
            {
                return new TestCaseFileProjectItem(WorkflowFileItemServices, _project, parent, path, testCaseFileInfo, _projectService, _profile, CanModify);
            }

            // Every file that is not a test case becomes a library file item.
            return new WorkflowLibraryFileProjectItem(WorkflowFileItemServices, _project, parent, path, _profile, CanModify);
        }

        public override FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path)
            => new WorkflowLibraryFolderProjectItem(_projectItemEnumerator, _extendedFileSystem, parent, path, _folderItemEditService, CanModify);

        /// <summary>
        /// Builds a library web service item from the reference, using this factory, the web
        /// service file system and the errors service factory.
        /// </summary>
        public override WebServiceProjectItem CreateWebServiceProjectItem(IProjectItem parent, IWebServiceReference projectWebService)
         => new WorkflowWebServiceProjectItem(parent, _project, this, projectWebService, _webServiceFileSystem,
             _projectFileValidatorService, _errorsServiceFactory, _projectService);
    }
}
