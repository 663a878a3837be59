/*
 * Acts as the hosting-side partner of the inner invoke-workflow service. On connection it
 * registers itself as that service's duplex callback, after which the service can ask it to open
 * an invoked workflow or to show the Extract as Workflow prompt. Opening resolves the path against
 * the current project directory and passes it to the document service, ignoring new requests while
 * an open is pending. Extraction builds a template chosen by expression language, shows it as a
 * prompt and creates the new document. It returns the document's project-relative path, or an
 * empty string on cancel or failure.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class InvokeWorkflowProxy : MarshalByRefServiceProxyBase<IInvokeWorkflowService>, IInvokeWorkflowProxy
    {
        private readonly IDocumentService _documentService;
        private readonly IDialogService _dialogService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;
        private readonly ITemplateService _templateService;
        /// <summary>
        /// Set at the start of an OpenAsync call and cleared when its task completes;
        /// OpenInvokedWorkflow returns early while it is set.
        /// </summary>
        private bool isOpening;

        /// <summary>
        /// C# projects get a doubled backslash and other projects a single one. It replaces each
        /// '/' in the relative path returned by extraction.
        /// </summary>
        private string PathDelimiter => _projectService.CurrentProject is IWorkflowProjectModel wfProject && wfProject.ExpressionLanguage == global::UiPath.Project.ExpressionLanguage.CSharp ? @"\\" : @"\";

        public bool HasInvokeWorkflowSupport => this.InnerService.HasInvokeWorkflowSupport;

        public InvokeWorkflowProxy(
            IDocumentService documentService,
            IDialogService dialogService,
            IDispatcherService dispatcherService,
            IAppDomainController appDomainController,
            IProjectService projectService,
            IFileSystem fileSystem,
            ITemplateService templateService)
            : base(appDomainController)
        {
            this._documentService = documentService;
            this._dialogService = dialogService;
            this._dispatcherService = dispatcherService;
            this._projectService = projectService;
            this._fileSystem = fileSystem;
            this._templateService = templateService;
        }

        public AppDomainAwaitable<string> ShowExtractAsWorkflowPrompt(ExtractAsWorkflowPromptData promptData)
        {
            // Wraps ExtractAsWorkflowInternal. InvokeWorkflowService.ExtractAsWorkflow disposes
            // this awaitable and awaits its AsAwaitable result to receive the path.
            return new AppDomainAwaitable<string>(ct => ExtractAsWorkflowInternal(promptData, ct));
        }

        public void OpenInvokedWorkflow(string invokedPath)
        {
            var currentDirectory = this._projectService.CurrentProject.Directory;
            // A relative invokedPath such as "Sub\Flow.xaml" becomes the full path under the
            // project directory; GetFullPath also collapses any ".." segments.
            var invokedFullPath = this._fileSystem.Path.GetFullPath(this._fileSystem.Path.Combine(currentDirectory, invokedPath));

            var openInformation = new OpenInformation
            {
                Path = invokedFullPath
            };

            if (isOpening)
            {
                return;
            }

            try
            {
                isOpening = true;
                _documentService.OpenAsync(openInformation)
                    .ContinueWith(_ => isOpening = false, TaskContinuationOptions.ExecuteSynchronously);
            }
            catch(Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }

        protected override void OnAfterConnectToInnerService()
        {
            // The inner service must implement the duplex interface. Connect hands it this proxy
            // so its OpenInvokedWorkflow and extraction calls can reach back here; any other
            // service type makes the connection throw.
            if (InnerService is IDuplexService<IInvokeWorkflowProxy> duplexService)
            {
                duplexService.Connect(this);
                return;
            }

            throw new InvalidOperationException(nameof(InnerService));
        }

        private ActivityTemplate GetNewActivityTemplate(ExtractAsWorkflowPromptData promptData)
        {
            // Picks the base document template by expression language. Only its identity, factory,
            // icon, description and title fields are reused; the display name and the serialized
            // XAML come from the prompt data.
            var id = _projectService.CurrentProject is IWorkflowProjectModel wfProject && wfProject.ExpressionLanguage == global::UiPath.Project.ExpressionLanguage.CSharp
                ? "{665B17E7-3F06-48FE-898D-12AA28585875}"
                : "{665B17E7-3F06-48FE-898D-12AA28585874}";
            var workflowTemplate = _templateService.GetTemplate<IDocumentTemplate>(id) as ActivityTemplate;
            var activityTemplate = new ActivityTemplate(
                workflowTemplate.UniqueId,
                workflowTemplate.FactoryId,
                workflowTemplate.IconKey,
                promptData.ActivityDisplayName,
                workflowTemplate.TemplateDescription,
                workflowTemplate.NewTemplateTitle)
            {
                TemplateData = promptData.TemplateData
            };
            return activityTemplate;
        }

        private async Task<string> ExtractAsWorkflowInternal(ExtractAsWorkflowPromptData promptData, CancellationToken token)
        {
            var extractWFTemplate = GetNewActivityTemplate(promptData);

            _dispatcherService.Invoke(() =>
            {
                _dialogService.ShowPrompt(extractWFTemplate);
            }, true);

            // ShowPrompt reports its outcome through the template's Result. A false result returns
            // the empty string that the caller treats as a cancel.
            if (!extractWFTemplate.Result)
            {
                return string.Empty;
            }

            try
            {
                var newDocument = await _documentService.CreateNewAsync(extractWFTemplate);
                // Any '/' in the project-relative path is replaced, so "Sub/Flow.xaml" becomes
                // "Sub\\Flow.xaml" for C# and "Sub\Flow.xaml" otherwise.
                return newDocument.FilePath.MakeRelative(_projectService.CurrentProject.Directory).Replace("/", PathDelimiter);
            }
            catch (Exception e)
            {
                // Creation failures are traced and returned as an empty string, the same value as
                // a cancel.
                Trace.TraceError(e.ToString());
                return string.Empty;
            }
        }
    }
}
