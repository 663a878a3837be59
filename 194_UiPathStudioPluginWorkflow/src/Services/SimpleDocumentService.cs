using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The document service of the workflow domain: the shell's proxy tells it which workflow is
    /// active and answers what only the shell knows (saving, open documents by path), once it has
    /// connected itself here; the designers are looked up in this domain's repository, by the
    /// workflow id that is also the designer's id.
    /// </summary>
    internal sealed class SimpleDocumentService : MarshalByRefServiceBase, ISimpleDocumentService, ISimpleDocumentServiceProxy, IDuplexService<ISimpleDocumentService>
    {
        private readonly IDesignerRepository _designerRepository;
        private ISimpleDocumentService _shellService;
        private string _activeDocumentId;

        public SimpleDocumentService(IDesignerRepository designerRepository)
        {
            _designerRepository = designerRepository;
        }

        public event EventHandler<string> ActiveDocumentChanged;

        public void Connect(ISimpleDocumentService callback) => _shellService = callback;

        /// <summary>
        /// A null id means no workflow document is active.
        /// </summary>
        public void RaiseActiveDocumentChanged(string id)
        {
            _activeDocumentId = id;
            ActiveDocumentChanged?.Invoke(this, id);
        }

        public string GetActiveDocumentId() => _activeDocumentId;

        public IWorkflowDesigner GetActiveDesigner() =>
            _activeDocumentId == null ? null : _designerRepository.TryGetDesigner(_activeDocumentId);

        public Task<IWorkflowDesigner> GetDesignerByWorkflowPath(string workflowPath) =>
            Task.FromResult(_designerRepository.GetDesignerByFilePath(workflowPath));

        /// <summary>
        /// False until the shell has connected: nothing could be saved.
        /// </summary>
        public Task<bool> SaveAll() => _shellService?.SaveAll() ?? Task.FromResult(false);

        public Task SaveDocument(string filePath) => _shellService?.SaveDocument(filePath) ?? Task.CompletedTask;

        /// <summary>
        /// False until the shell has connected: nothing could be opened.
        /// </summary>
        public Task<bool> TryOpenAsync(string filePath, bool readOnly) =>
            _shellService?.TryOpenAsync(filePath, readOnly) ?? Task.FromResult(false);

        public Task<string> GetDocumentIdByWorkflowPath(string workflowPath) =>
            _shellService?.GetDocumentIdByWorkflowPath(workflowPath) ?? Task.FromResult<string>(null);
    }
}
