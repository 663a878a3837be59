/*
 * Represents a web service reference in the project tree. Its location is the service JSON path
 * derived from the namespace and project directory. It counts as resolved only when the service
 * resolves in the local data directory and its reference is unique. Its validator is built on
 * first request and reused.
 */
using System;

using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Plugin.Workflow.Validation;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    public sealed class WorkflowWebServiceProjectItem : WebServiceProjectItem
    {
        private readonly Lazy<IValidator> _validator;

        #region Constructors and Destructors

        public WorkflowWebServiceProjectItem(IProjectItem parent, IProject project, IProjectItemFactory factory, IWebServiceReference webService, IWebServiceFileSystem webServiceFileSystem,
            IProjectFileValidatorService projectFileValidatorService, Func<IErrorsService> errorsServiceFactory, IProjectService projectService)
            : base(parent, factory, webService)
        {
            Location = webServiceFileSystem.GetServiceJsonPath(webService.Namespace, project.Directory);
            // Both checks must pass; a duplicate reference stays unresolved even if the service
            // files exist.
            IsResolved = webServiceFileSystem.IsResolved(webService.ToProjectWebService(), project.LocalDataDirectory) && project.CheckUniqueReference(webService);
            // The validator is created on first access and keeps the injected factory, services
            // and this item for later use.
            _validator = new Lazy<IValidator>(() => new WorkflowWebServiceProjectItemValidator(this, projectFileValidatorService, errorsServiceFactory, projectService));
        }
        #endregion

        public override IValidator GetValidator() => _validator.Value;
    }
}
