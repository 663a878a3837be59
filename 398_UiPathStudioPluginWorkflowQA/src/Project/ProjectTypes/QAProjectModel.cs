/*
 * Project model for test automation projects. It reports no default entry point and reads ignored
 * files from the underlying project's process design options. Templates with a test-project output
 * type get the test automation icon, and all other templates pass through unchanged.
 */
using System;
using System.Collections.Generic;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Entities;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using WorkflowProject = UiPath.Project.IWorkflowProject;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.ProjectTypes
{
    internal class QAProjectModel : WorkflowProjectModel
    {
        private const string TestProjectIconUri = "TestAutomationIcon";

        public QAProjectModel(
            IAppDomainContainerManager containerManager,
            IExtendedFileSystem fileSystem,
            WorkflowProject project,
            IEnumerable<string> unmodifiableProjectFiles,
            IOutputLoggerService outputLoggerService,
            IWebServiceFileSystem webServiceFileSystem,
            ILocalEntitiesService localEntitiesService,
            Func<WorkflowProjectModel, HashSet<string>, IWorkflowProjectItemFactory> itemFactoryFactory,
            string factoryId = null)
            : base(containerManager, fileSystem, project, unmodifiableProjectFiles, outputLoggerService, webServiceFileSystem, localEntitiesService, itemFactoryFactory, factoryId)
        {
        }

        /// <summary>
        /// Always null, so no project item is treated as the default entry point.
        /// </summary>
        public override IProjectItem DefaultEntryPoint => null;

        /// <summary>
        /// Read from the project's process options on each access rather than cached here.
        /// </summary>
        public override HashSet<string> IgnoredFiles => InternalProject.DesignOptions.ProcessOptions.IgnoredFiles;

        protected override IProjectTemplate AddCustomTemplateData(CustomProjectTemplate template)
        {
            // Only the icon key changes, and only for test-project templates; the same template
            // instance is returned in every case.
            if (template.OutputType == OutputType.TestProject)
            {
                template.IconKey = TestProjectIconUri;
            }

            return template;
        }
    }
}
