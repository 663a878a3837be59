/*
 * Project model for business workflow projects. It adds two settable properties to the shared
 * workflow model and passes every constructor argument unchanged to its base. Unlike the
 * development model, it adds no icon, label or private-file data to custom templates.
 */
using System;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Entities;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class BusinessProjectModel : WorkflowProjectModel
    {
        public BusinessProjectModel(IAppDomainContainerManager containerManager,
            IExtendedFileSystem fileSystem,
            IWorkflowProject project,
            IEnumerable<string> unmodifiableProjectFiles,
            IOutputLoggerService outputLoggerService, IWebServiceFileSystem webServiceInstaller,
            ILocalEntitiesService localEntitiesService,
            Func<WorkflowProjectModel,
            HashSet<string>, IWorkflowProjectItemFactory
            > itemFactoryFactory, string factoryId = null) : base(
            containerManager, fileSystem, project, unmodifiableProjectFiles,
            outputLoggerService,
            webServiceInstaller, localEntitiesService, itemFactoryFactory, factoryId)
        {
        }
        /// <summary>
        /// Only stored here; nothing in this class reads or sets it.
        /// </summary>
        public BusinessWorkbookOptions Options { get; set; }

        public bool IsFromBlankTemplate { get; set; }

        /// <summary>
        /// Returns the template untouched, so a custom template saved from a business project keeps
        /// only the fields the caller already filled in.
        /// </summary>
        protected override IProjectTemplate AddCustomTemplateData(CustomProjectTemplate template)
        {
            return template;
        }
    }
}
