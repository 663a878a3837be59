/*
 * Hosts, in a tool window, add-in content tied to the active workflow document. Document and
 * project events reach UpdateContent through the dispatcher service. UpdateContent reuses a cached
 * add-in host keyed by workflow id, or asks the subclass for a marshal token, unmarshals it and
 * caches the host, then shows its view and tracks the document. Closing a document, unloading it
 * or the project, and closing the window all close the matching cached hosts; on close the window
 * also unhooks every event it subscribed to.
 */
using System.Threading.Tasks;

using UiPath.AddIn;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Windows {
    /// <summary>
    /// Base class for UI hosting UIElement add-ins
    /// </summary>
    internal abstract class WorkflowDetailsWindow : ToolWindowBase
    {
        readonly IProjectLoaderService _projectLoaderService;
        readonly IDispatcherService _dispatcherService;
        readonly IAddInShellService _addInService;
        readonly IDocumentService _documentService;
        protected readonly IDesignerViewService _designerViewService;

        protected WorkflowDetailsWindow(IDesignerViewService designerViewService, IProjectLoaderService projectLoaderService, IDispatcherService dispatcherService, IAddInShellService addInService, IDocumentService documentService)
        {
            _designerViewService = designerViewService ?? throw new System.ArgumentNullException(nameof(designerViewService));
            _documentService = documentService ?? throw new System.ArgumentNullException(nameof(documentService));
            _projectLoaderService = projectLoaderService ?? throw new System.ArgumentNullException(nameof(projectLoaderService));
            _dispatcherService = dispatcherService;
            _addInService = addInService;

            // These subscriptions are undone in OnClose, so the services stop holding references
            // to this window once it closes.
            _documentService.ActiveDocumentChanged += _documentService_ActiveDocumentChanged;
            _documentService.DocumentClosed += _documentService_DocumentClosed;
            _projectLoaderService.ProjectLoaded += _projectLoaderService_ProjectLoaded;
            _projectLoaderService.ProjectUnloading += _projectLoaderService_ProjectUnloading;
        }

        /// <summary>
        /// Maps a workflow id to its add-in host; a host leaves the map only after Close has been
        /// called on it.
        /// </summary>
        private Dictionary<string, IUIElementAddInContractHost> _documentContents = new Dictionary<string, IUIElementAddInContractHost>();
        protected abstract Task<UiElementMarshalToken> GetContent(WorkflowDocument document);
        WorkflowDocument _currentDocument;

        protected override void OnClose()
        {
            _projectLoaderService.ProjectUnloading -= _projectLoaderService_ProjectUnloading;
            _projectLoaderService.ProjectLoaded -= _projectLoaderService_ProjectLoaded;
            _documentService.ActiveDocumentChanged -= _documentService_ActiveDocumentChanged;
            _documentService.DocumentClosed -= _documentService_DocumentClosed;
            // Clearing the tracked document first unhooks its Loaded and Unloading handlers before
            // the cached hosts are closed.
            SetCurrentDocument(null);
            ClearContentCache();
            base.OnClose();
        }

        Task _documentService_DocumentClosed(object sender, DocumentEventArgs e)
        {
            if (e.Document is WorkflowDocument workflowDocument)
            {
                ClearContentCacheEntry(workflowDocument.WorkflowId);
            }

            return Task.CompletedTask;
        }

        void _projectLoaderService_ProjectUnloading(object sender, System.EventArgs e)
        {
            ClearContentCache();
            // Unloading drops every cached host and the shown view, so nothing from the old
            // project stays visible.
            ClearCurrentContent();
        }

        void _projectLoaderService_ProjectLoaded(object sender, System.EventArgs e)
        {
            // The task from the dispatched call is discarded, so this handler does not observe
            // failures inside it.
            _ = _dispatcherService.InvokeAsync(async () =>
            {
                await UpdateContent(_documentService.ActiveDocument as WorkflowDocument);
            });
        }

        async Task _documentService_ActiveDocumentChanged(object sender, ChangeEventArgs<IDocument> e)
        {
            // Any non-workflow document becomes null here, which makes UpdateContent clear the
            // window.
            var document = e.NewValue as WorkflowDocument;
            await _dispatcherService.InvokeAsync(() => UpdateContent(document));
        }

        async Task UpdateContent(WorkflowDocument document)
        {
            // Without a document or an id there is no cache key, so the window is emptied and no
            // document is tracked.
            if (document == null || string.IsNullOrEmpty(document.WorkflowId))
            {
                ClearCurrentContent();
                return;
            }

            if (!_documentContents.TryGetValue(document.WorkflowId, out var addInContract))
            {
                var token = await GetContent(document);

                // A null token leaves the window and the tracked document unchanged and caches
                // nothing, so the next activation calls GetContent again.
                if (token == null)
                {
                    return;
                }

                addInContract = _addInService.Unmarshal(token);
                // The id is checked absent just above, but GetContent is awaited in between; an
                // overlapping call for the same id may have cached a host already, so it is reused.
                if (_documentContents.TryGetValue(document.WorkflowId, out var cachedContract))
                {
                    addInContract.Close();
                    addInContract = cachedContract;
                }
                else
                {
                    _documentContents.Add(document.WorkflowId, addInContract);
                }
            }

            WindowContent = addInContract?.View;
            // Tracking the document hooks its Loaded and Unloading events, so its content can be
            // rebuilt or dropped later.
            SetCurrentDocument(document);
        }

        private void ClearCurrentContent()
        {
            WindowContent = null;
            SetCurrentDocument(null);
        }

        void ClearContentCache()
        {
            _documentContents.Values.ForEach(element => element.Close());
            _documentContents.Clear();
        }

        void ClearContentCacheEntry(string id)
        {
            if (!string.IsNullOrEmpty(id) && _documentContents.ContainsKey(id))
            {
                _documentContents[id].Close();
                _ = _documentContents.Remove(id);
            }
        }

        private void SetCurrentDocument(WorkflowDocument document)
        {
            // Handlers move from the old document to the new one, so at most one document is
            // hooked at a time; passing null only unhooks.
            if (_currentDocument != null)
            {
                _currentDocument.Loaded -= OnCurrentDocumentLoaded;
                _currentDocument.Unloading -= OnCurrentDocumentUnloading;
            }
            _currentDocument = document;
            if (_currentDocument != null)
            {
                _currentDocument.Loaded += OnCurrentDocumentLoaded;
                _currentDocument.Unloading += OnCurrentDocumentUnloading;
            }
        }

        private void OnCurrentDocumentLoaded(object sender, System.EventArgs e)
        {
            _ = _dispatcherService.InvokeAsync(async () =>
            {
                // _currentDocument is read when the dispatched call runs, so a document switched
                // in meanwhile is the one refreshed.
                await UpdateContent(_currentDocument);
            });
        }

        private void OnCurrentDocumentUnloading(object sender, System.EventArgs e)
        {
            // Only the cached host for this document is closed and removed; WindowContent and the
            // tracked document stay as they are, and a later Loaded asks GetContent for fresh
            // content.
            ClearContentCacheEntry(_currentDocument.WorkflowId);
        }
    }
}
