using System;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Entities;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes
{
    /// <summary>
    /// A project model for libraries. Its ignored files are the private workflows of the library;
    /// a custom template made from it is passed through as it is.
    /// </summary>
    public class LibraryProjectModel : WorkflowProjectModel, ILibraryProjectModel
    {
        public LibraryProjectModel(IAppDomainContainerManager containerManager, IExtendedFileSystem fileSystem, IWorkflowProject project,
            IEnumerable<string> unmodifiableProjectFiles, IOutputLoggerService outputLoggerService, IWebServiceFileSystem webServiceInstaller,
            ILocalEntitiesService localEntitiesService, Func<WorkflowProjectModel, HashSet<string>, IWorkflowProjectItemFactory> itemFactoryFactory,
            string factoryId = null)
            : base(containerManager, fileSystem, project, unmodifiableProjectFiles, outputLoggerService, webServiceInstaller, localEntitiesService, itemFactoryFactory, factoryId)
        {
        }

        public override HashSet<string> IgnoredFiles => DesignOptions?.LibraryOptions?.PrivateWorkflows;

        protected override IProjectTemplate AddCustomTemplateData(CustomProjectTemplate template)
        {
            return template;
        }
    }
}
