/*
 * Builds and checks Business-profile workflow projects: the base factory calls CreateModel, and
 * this override marks whether the model came from a blank template and attaches that template's
 * options. InitializeNewProject acts on that flag when a project is created from a blank template.
 * ValidateProject rejects any project that is not a Business-profile workflow, or whose entry file
 * fails a structure-only validation. During that validation, error descriptions raised through the
 * errors service are collected into the shared _errorMessage buffer, and the handler is attached
 * only while the validation runs. Save options, settings registration, tag, output type and
 * runtime behavior are fixed per factory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Settings;
using UiPath.Studio.Plugin.Workflow.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class BusinessProjectFactory : BaseWorkflowProjectFactory
    {
        #region Constants and Fields
        internal const string BusinessProjectFactoryId = "{7E4AC4C7-4474-4F78-8038-4960797980DA}";

        private readonly BusinessProjectModelFactory _businessProjectModelFactory;
        private readonly IWorkspaceService _workspaceService;
        private readonly IProjectFileValidatorService _projectFileValidatorService;
        private readonly IErrorsService _errorService;
        /// <summary>
        /// One shared instance serves every project, so GetSaveOptions ignores its argument; only
        /// files named project.json are offered.
        /// </summary>
        private static readonly PersistenceOptions s_SaveOptions = new PersistenceOptions(BusinessProjectFactoryId)
        {
            FileDescription = strings.WorkflowProjectFactory_SaveOptions_FileDescription,
            Filters = new[] { "project.json" }
        };

        private readonly BusinessProjectSettingsProvider _businessProjectSettingsProvider;
        /// <summary>
        /// Rebuilt on each validation run and filled only by ErrorService_ErrorAdded while
        /// GetValidationErrorsMessage is subscribed.
        /// </summary>
        private StringBuilder _errorMessage;
        #endregion

        public delegate BusinessProjectModel BusinessProjectModelFactory(UiPath.Project.IWorkflowProject project, IEnumerable<string> unmodifiableProjectFiles, string factoryId = null);

        #region Constructors and Destructor
        public BusinessProjectFactory(BusinessProjectModelFactory businessProjectModelFactory, Func<IWorkspaceService> workspaceServiceFactory,
            IProjectFileValidatorService projectFileValidatorService, IErrorsService errorService, BaseWorkflowProjectFactoryEnvironment env, BusinessProjectSettingsProvider businessProjectSettingsProvider)
                : base(env)
        {
            _businessProjectModelFactory = businessProjectModelFactory;
            // The workspace service is resolved once, here, and the same instance is reused for
            // every project.
            _workspaceService = workspaceServiceFactory();
            _projectFileValidatorService = projectFileValidatorService;
            _errorService = errorService;
            _businessProjectSettingsProvider = businessProjectSettingsProvider;
        }
        #endregion

        #region Public Methods and Operators
        public override string FactoryId
        {
            get
            {
                return BusinessProjectFactoryId;
            }
        }

        public override string Tag
        {
            get
            {
                return "UiPathStudioTask";
            }
        }

        protected override UiPath.Project.ProjectData.OutputType OutputType
        {
            get
            {
                return UiPath.Project.ProjectData.OutputType.Process;
            }
        }

        protected override RuntimeBehavior DesiredDefaultRuntimeBehavior => RuntimeBehavior.Unattended;

        protected override UiPath.Project.ProjectData.ProjectProfile ProjectProfile => UiPath.Project.ProjectData.ProjectProfile.Business;

        public override PersistenceOptions GetSaveOptions(IProject project)
        {
            return s_SaveOptions;
        }

        protected override WorkflowProjectModel CreateModel(UiPath.Project.IWorkflowProject baseProject, IEnumerable<string> unmodifiableFiles, IProjectTemplate projectTemplate)
        {
            var model = _businessProjectModelFactory(baseProject, unmodifiableFiles, FactoryId);
            // A null template leaves Options null, but a non-null template must be a
            // BusinessProjectTemplate or this cast throws InvalidCastException.
            model.Options = ((BusinessProjectTemplate)projectTemplate)?.Options;
            // Both a missing template and a template flagged IsBlank count as blank;
            // InitializeNewProject relies on this flag.
            model.IsFromBlankTemplate = projectTemplate == null || projectTemplate.IsBlank;
            return model;
        }

        public override void InitializeNewProject(IProject project)
        {
            if (project is BusinessProjectModel model && model.IsFromBlankTemplate)
            {
                // Unused workspace files are removed from the entry point's folder before the
                // workspace variables are written into the entry workflow file.
                BusinessWorkbookOptionsHelper.DeleteUnusedWorkspaceFiles(_fileSystem.Path.GetDirectoryName(model.DefaultEntryPoint.Location), model.Options.FilePath, _fileSystem);
                _workspaceService.AddWorkspaceVariablesToWorkflowFile(model.DefaultEntryPoint.Location, model.Options);
            }
        }

        public async override Task ValidateProject(IProject project)
        {
            // Any project that is not a workflow model, or that has a non-Business profile, is
            // rejected without running file validation, so errorDetails stays null.
            var isIncompatibleProjectProfile = !(project is IWorkflowProjectModel workflowProject)
                || workflowProject.ProjectProfile != UiPath.Project.ProjectData.ProjectProfile.Business;
            var errorDetails = isIncompatibleProjectProfile ? null : await GetValidationErrorsMessage(project);

            // An empty string still counts as an error here: a failed validation that raised no
            // error events yields "" rather than null and still throws.
            if (isIncompatibleProjectProfile || errorDetails != null)
            {
                var exception = new RecoverableException(
                    ExceptionMessages.StudioXProfile_ProjectIsIncompatibleOpenInStudio,
                    ExceptionMessages.StudioXProfile_ProjectIncompatible_Title);
                // The message is shown to the user while the exception itself is hidden; error
                // details are null for a profile mismatch.
                exception.SetShouldDisplayMessage(true);
                exception.SetShouldHideException(true);
                exception.SetErrorDetails(errorDetails);

                throw exception;
            }
        }

        protected override void RegisterProjectSettings(WorkflowProjectModel workflowProjectModel)
        {
            _businessProjectSettingsProvider.RegisterSettings(workflowProjectModel);
        }

        protected override void UnregisterProjectSettings()
        {
            _businessProjectSettingsProvider.UnregisterSettings();
        }
        #endregion

        #region Private Methods
        private async Task<string> GetValidationErrorsMessage(IProject project)
        {
            try
            {
                // Subscribing before validation starts ensures every error raised during Validate
                // is captured.
                _errorService.ErrorAdded += ErrorService_ErrorAdded;
                _errorMessage = new StringBuilder();

                var result = await _projectFileValidatorService.Validate(project.DefaultEntryPoint.Location,
                    new ValidationSettings { ValidateOnlyFileStructure = true }, CancellationToken.None);

                return result.IsValid ? null : _errorMessage.ToString();
            }
            finally
            {
                // Unsubscribing in finally, even when Validate throws, keeps later errors from
                // other operations out of the buffer.
                _errorService.ErrorAdded -= ErrorService_ErrorAdded;
            }
        }

        private void ErrorService_ErrorAdded(object sender, ErrorSource e)
        {
            // Each description gets its own line; errors "A" and "B" become "A", newline, "B",
            // newline.
            _errorMessage.AppendLine(e.Description);
        }
        #endregion
    }
}
