using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Plugin.Workflow.Analytics;
using UiPath.Studio.Plugin.Workflow.Contracts.Document;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.UnhandledException.Interfaces;
using IWorkflowDocument = UiPath.Studio.Plugin.Workflow.Services.Interfaces.IWorkflowDocument;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// The base of the workflow document factories of one expression language: it holds the
    /// services that make the files, builds the templates that every language offers (new
    /// workflow, workflow file template, execution template, extract as file template), makes a
    /// new document from a template and opens it. The templates of the language itself are made
    /// by <see cref="HandleCreateNewDefaultBehaviour"/> in the subclass.
    /// </summary>
    public abstract class WorkflowDocumentFactoryLanguageBase
    {
        /// <summary>The id that the shell's extract-as-template command looks the template up by.</summary>
        public const string ExtractAsFileTemplateId = "{90DCBBED-5FBA-4113-9273-F0F92D3D0BBD}";

        private const string NewWorkflowTemplateKind = "NewWorkflow";
        private const string NewWorkflowFileTemplateKind = "NewWorkflowFile";
        private const string NewExecutionTemplateKind = "NewExecution";

        private static readonly OutputType[] AllOutputTypes = { OutputType.Default, OutputType.Library, OutputType.Tests };

        protected readonly IServiceResolver _serviceResolver;
        protected readonly IWorkflowManagementService _workflowService;
        protected readonly IDesignerFileShellService _designerFileService;
        protected readonly IExceptionHandlerFileService _exceptionHandlerFileService;
        protected readonly IFileTemplatesService _fileTemplatesService;
        protected readonly IExecutionTemplateService _executionTemplateService;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly ITelemetryProvider _telemetryProvider;
        private readonly Func<string, IWorkflowDocument> _documentFactoryMethod;

        protected WorkflowDocumentFactoryLanguageBase(IServiceResolver serviceResolver,
            IWorkflowManagementService workflowService,
            IDesignerFileShellService designerFileService,
            IExceptionHandlerFileService exceptionHandlerFileService,
            IFileTemplatesService fileTemplatesService,
            IExecutionTemplateService executionTemplateService,
            IExtendedFileSystem extendedFileSystem,
            ITelemetryProvider telemetryProvider,
            Func<string, IWorkflowDocument> documentFactoryMethod,
            string factoryId)
        {
            _serviceResolver = serviceResolver;
            _workflowService = workflowService;
            _designerFileService = designerFileService;
            _exceptionHandlerFileService = exceptionHandlerFileService;
            _fileTemplatesService = fileTemplatesService;
            _executionTemplateService = executionTemplateService;
            _extendedFileSystem = extendedFileSystem;
            _telemetryProvider = telemetryProvider;
            _documentFactoryMethod = documentFactoryMethod;
            FactoryId = factoryId;
        }

        /// <summary>Stamped on every template of the factory.</summary>
        public string FactoryId { get; }

        /// <summary>The expression language of the workflows that the factory makes.</summary>
        public abstract ExpressionLanguage ExpressionLanguage { get; }

        public abstract IReadOnlyCollection<IWorkflowDocumentTemplate> GetTemplates();

        /// <summary>
        /// Makes the file of a template of the language itself; false when it could not be made.
        /// </summary>
        protected abstract Task<bool> HandleCreateNewDefaultBehaviour(IWorkflowDocumentTemplate documentTemplate);

        /// <summary>
        /// Makes the file of the template where its prompt placed it, then opens it.
        /// </summary>
        public virtual async Task<IDocument> CreateNewAsync(IDocumentTemplate template)
        {
            if (!(template is PromptableWorkflowTemplate documentTemplate))
                throw new NotSupportedException(Shared.LocalizationResources.ExceptionMessages.TemplateNotImplemented);

            bool created;
            if (documentTemplate is ExtractAsFileTemplate fileTemplate)
            {
                _extendedFileSystem.File.WriteAllText(fileTemplate.Destination, fileTemplate.TemplateData);
                created = true;
            }
            else if (IsNewWorkflowTemplate(documentTemplate.UniqueId))
            {
                created = await _designerFileService.CreateNew(documentTemplate.Destination, documentTemplate.DocumentName,
                    GetBlankWorkflow(documentTemplate.TargetFramework), true);
            }
            else
            {
                created = await HandleCreateNewDefaultBehaviour(documentTemplate);
            }

            if (!created)
                throw new ArgumentException(string.Format(ExceptionMessages.FailedToCreateDocumentBasedOnTemplate, documentTemplate.UniqueId));

            _telemetryProvider.LogTemplateTelemetry(documentTemplate);
            return await OpenAsync(documentTemplate.Destination);
        }

        /// <summary>The workflow document of the file.</summary>
        public virtual Task<IDocument> OpenAsync(string filePath) => Task.FromResult<IDocument>(_documentFactoryMethod(filePath));

        /// <summary>A new, empty workflow (a sequence) of the language and framework.</summary>
        protected IWorkflowDocumentTemplate GetNewWorkflowTemplate(TargetFramework targetFramework)
            => new PromptableWorkflowTemplate(GetTemplateId(NewWorkflowTemplateKind), FactoryId, WorkflowDocumentType.Workflow,
                "NewSequenceIcon", strings.NewWorkflowTemplate_Name, strings.NewWorkflowTemplate_Description, AllOutputTypes,
                targetFramework, strings.NewWorkflowTemplate_NewTemplateTitle, showAsErrorHandler: false,
                path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true));

        /// <summary>A new, empty workflow in the project's file templates folder (offered only there).</summary>
        protected IWorkflowDocumentTemplate GetNewWorkflowFileTemplate(TargetFramework targetFramework)
            => new PromptableWorkflowTemplate(GetTemplateId(NewWorkflowFileTemplateKind), FactoryId, WorkflowDocumentType.Workflow,
                "WorkflowTemplatePublishableFileIcon", strings.NewWorkflowFileTemplate_Name, strings.NewWorkflowFileTemplate_Description, AllOutputTypes,
                targetFramework, strings.NewWorkflowFileTemplate_NewTemplateTitle, showAsErrorHandler: false,
                path => _fileTemplatesService.IsInsideFileTemplatesFolder(path, true));

        /// <summary>
        /// A new, empty execution template (a workflow that other workflows run inside of); its
        /// document type, RPA, is what the template telemetry counts as a new execution template.
        /// </summary>
        protected IWorkflowDocumentTemplate GetNewExecutionTemplate(TargetFramework targetFramework)
            => new PromptableWorkflowTemplate(GetTemplateId(NewExecutionTemplateKind), FactoryId, WorkflowDocumentType.RPA,
                "NewSequenceIcon", strings.NewExecutionTemplate_Name, strings.NewExecutionTemplate_Description, AllOutputTypes,
                targetFramework, strings.NewExecutionTemplate_NewTemplateTitle, showAsErrorHandler: false,
                path => !_fileTemplatesService.IsInsideFileTemplatesFolder(path, true));

        /// <summary>
        /// The template that a workflow is saved as a file template with; its content is given by
        /// the caller, on a copy.
        /// </summary>
        protected IWorkflowDocumentTemplate GetDefaultExtractAsFileTemplate(TargetFramework targetFramework)
            => new ExtractAsFileTemplate(ExtractAsFileTemplateId, FactoryId, WorkflowDocumentType.Workflow,
                "WorkflowTemplatePublishableFileIcon", strings.ExtractAsFileTemplate_Title, strings.ExtractAsFileTemplate_Description, AllOutputTypes,
                targetFramework, strings.ExtractAsFileTemplate_NewTemplateTitle);

        private string GetTemplateId(string kind) => $"{FactoryId}{kind}";

        private bool IsNewWorkflowTemplate(string uniqueId)
            => uniqueId == GetTemplateId(NewWorkflowTemplateKind) || uniqueId == GetTemplateId(NewWorkflowFileTemplateKind)
                || uniqueId == GetTemplateId(NewExecutionTemplateKind);

        /// <summary>The empty sequence of the framework and of the factory's language.</summary>
        private string GetBlankWorkflow(TargetFramework targetFramework)
            => WorkflowDocumentTemplates.ResourceManager.GetString($"{targetFramework}_{ExpressionLanguage}_{WorkflowDocumentType.Sequence}",
                WorkflowDocumentTemplates.Culture);
    }
}
