using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services.Proxies
{
    public class SimpleDocumentServiceProxy : MarshalByRefServiceProxyBase<ISimpleDocumentServiceProxy>, ISimpleDocumentService
    {
        private readonly IDocumentService _documentService;

        public event EventHandler<string> ActiveDocumentChanged
        {
            add { }
            remove { }
        }
        
        public SimpleDocumentServiceProxy(IAppDomainController appDomainController, IDocumentService documentService) : base(appDomainController) => _documentService = documentService;
        
        public string GetActiveDocumentId() => (_documentService.ActiveDocument as IWorkflowDocument)?.WorkflowId;

        protected override void OnAfterConnectToInnerService()
        {
            // Subscribes first. If the inner service is not duplex, the exception leaves this
            // handler still attached.
            _documentService.ActiveDocumentChanged += DocumentService_ActiveDocumentChanged;
            var duplexService = InnerService as IDuplexService<ISimpleDocumentService>;
            if (duplexService == null)
                throw new NotSupportedException();

            duplexService.Connect(this);
        }

        private Task DocumentService_ActiveDocumentChanged(object sender, ChangeEventArgs<IDocument> e)
        {
            // Moves the StateChanged subscription to the new active document, so state changes on
            // a document that is no longer active are not forwarded.
            if (e.OldValue != null)
            {
                e.OldValue.StateChanged -= ActiveDocument_StateChanged;
            }
            if (e.NewValue != null)
            {
                e.NewValue.StateChanged += ActiveDocument_StateChanged;
            }

            // Sends a null id when the new document is not a workflow document or there is none.
            InnerService?.RaiseActiveDocumentChanged((e.NewValue as IWorkflowDocument)?.WorkflowId);
            return Task.CompletedTask;
        }
         
        private void ActiveDocument_StateChanged(object sender, EventArgs e) => InnerService?.RaiseActiveDocumentChanged((sender as IWorkflowDocument)?.WorkflowId);

        protected override void OnBeforeDisconnectFromInnerService() => _documentService.ActiveDocumentChanged -= DocumentService_ActiveDocumentChanged;

        /// <summary>
        /// Reports true once the save finishes; a failed save propagates instead of returning false.
        /// </summary>
        public async Task<bool> SaveAll()
        {
            await _documentService.SaveAll();
            return true;
        }

        /// <summary>
        /// Saves the open document of the file; a file that no open document shows is left alone.
        /// </summary>
        public Task SaveDocument(string filePath) => _documentService.SaveDocumentAsync(filePath);

        /// <summary>
        /// Opens the file as a document; a read-only open makes the document read-only. False when no
        /// document could be opened for it, or opening failed.
        /// </summary>
        public async Task<bool> TryOpenAsync(string filePath, bool readOnly)
        {
            try
            {
                var document = await _documentService.OpenAsync(new OpenInformation { Path = filePath });
                if (document == null)
                {
                    return false;
                }

                if (readOnly)
                {
                    document.TrySetReadOnly(true);
                }

                return true;
            }
            catch (Exception e)
            {
                e.Trace();
                return false;
            }
        }

        /// <summary>
        /// The designers live in the workflow domain, not in the shell: this side has none to give.
        /// </summary>
        public IWorkflowDesigner GetActiveDesigner() => null;

        public Task<IWorkflowDesigner> GetDesignerByWorkflowPath(string workflowPath) => Task.FromResult<IWorkflowDesigner>(null);

        /// <summary>
        /// The workflow id of the open document at the path (compared ignoring case); null when no
        /// open workflow document has it.
        /// </summary>
        public Task<string> GetDocumentIdByWorkflowPath(string workflowPath)
        {
            var document = _documentService.Documents
                .Where(d => string.Equals(d.FilePath, workflowPath, StringComparison.OrdinalIgnoreCase))
                .OfType<IWorkflowDocument>()
                .FirstOrDefault();
            return Task.FromResult(document?.WorkflowId);
        }
    }
}
