/*
 * Relays designer search requests to an inner service held by the proxy base, and does the
 * host-side work: focusing the Properties tool window, opening and activating the target document,
 * and looking up result icons. Each search call stores the caller's result bag in a shared field
 * and then starts an inner job. Results arrive through the ResultsReceived event, which is
 * subscribed after connecting and unsubscribed before disconnecting, and each batch is added to
 * the most recently stored bag. Executing a result first tries to focus it, and falls back to the
 * inner execute when focusing returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Windows;
using UiPath.Studio.Shared;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    class DesignerSearchLocationProxy : MarshalByRefServiceProxyBase<IDesignerSearchLocation>,
        IDesignerSearchLocationProxy
    {
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;
        private readonly DesignerSearchLocationIconService _iconService;
        private readonly WorkflowProjectSearchContextFactory _searchContextFactory;
        private readonly Func<IToolWindowService> _toolWindowService;

        /// <summary>
        /// Replaced by every search call, so batches received after a new search starts go to the
        /// new bag; null until the first search.
        /// </summary>
        private NotifiableConcurrentBag<SearchResult> _currentSearchResults;

        /// <summary>
        /// A new array is built on each access.
        /// </summary>
        public IEnumerable<string> SupportedResultTags => new[]
        {
            "DesignerActivity",
            "InArgument",
            "OutArgument",
            "InOutArgument",
            "PropertyArgument",
            "Property",
            "Variable",
            "Import",
            "CommonScenario",
            "Annotation",
            "Selector"
        };

        public string Id => "DesignerSearchLocation";

        public DesignerSearchLocationProxy(IAppDomainController appDomainController,
            IDocumentService documentService,
            IProjectService projectService,
            DesignerSearchLocationIconService iconService,
            WorkflowProjectSearchContextFactory searchContextFactory,
            Func<IToolWindowService> toolWindowService) : base(appDomainController)
        {
            _documentService = documentService;
            _projectService = projectService;
            _iconService = iconService;
            _searchContextFactory = searchContextFactory;
            _toolWindowService = toolWindowService;
        }

        /// <summary>
        /// Results whose id is a DesignerSearchResultId, or a type derived from it, are handled by
        /// this location.
        /// </summary>
        public bool CanResolve(SearchResult searchResult) => searchResult.Id is DesignerSearchResultId;

        public async Task<bool> ExecuteResult(SearchResultId searchResultId, object context)
        {
            // Non-localized ids, and localized ids whose inner focus returns false, are passed on
            // to the inner execute.
            var result = await FocusResult(searchResultId);
            if (!result)
            {
                // The context is cast with as, so a context of any other type reaches the inner
                // service as null.
                using var job = InnerService.ExecuteResult(searchResultId, context as ActivitySearchContext);
                using var awaitable = job.AsAwaitable();
                return await awaitable;
            }

            return result;
        }

        private async Task<bool> FocusResult(SearchResultId searchResultId)
        {
            // Only localized designer ids can be focused; any other id returns false so that
            // ExecuteResult falls back.
            if (searchResultId is DesignerLocalizedSearchResultId id)
            {
                if (searchResultId is DesignerPropertySearchResultId)
                {
                    // The null checks skip this step when no tool window service is returned or no
                    // Properties window is open.
                    _toolWindowService()?.Tools.OfType<PropertiesToolWindow>().FirstOrDefault()?.Focus();
                }
                // The document has to be open and active before the inner service focuses inside
                // it, and this step also sets the id's WorkflowId.
                await EnsureDocumentIsFocused(id);
                using var job = InnerService.FocusResult(id);
                using var awaitable = job.AsAwaitable();
                return await awaitable;
            }

            return false;
        }

        private async Task EnsureDocumentIsFocused(DesignerLocalizedSearchResultId searchResultId)
        {
            // An already open document is matched with IsPathEqual, and the file is opened only
            // when no document matches.
            var document = _documentService.Documents.FirstOrDefault(d =>
                d.FilePath.IsPathEqual(searchResultId.FilePath));
            if (document == null)
            {
                document = await _documentService.OpenAsync(new OpenInformation { Path = searchResultId.FilePath });
            }

            if (_documentService.ActiveDocument.FilePath != searchResultId.FilePath)
            {
                _documentService.ActiveDocument = document;
            }

            // For a document that is not a workflow document, WorkflowId is set to null.
            searchResultId.WorkflowId = (document as IWorkflowDocument)?.WorkflowId;
        }

        public async Task GetActiveDesignerSearchResults(SearchParameters searchParameters,
            NotifiableConcurrentBag<SearchResult> results,
            CancellationToken ct)
        {
            // Without an active workflow document the method returns at once and adds nothing to
            // the bag.
            var activeDocumentId = (_documentService.ActiveDocument as IWorkflowDocument)?.WorkflowId;
            if (activeDocumentId == null)
            {
                return;
            }

            // Set before the job starts, so that ResultsReceived has a bag to fill.
            _currentSearchResults = results;

            using var job = InnerService.GetActiveDesignerSearchResults(searchParameters, activeDocumentId,
                _projectService.CurrentProject.Directory);
            using var awaitable = job.AsAwaitable();
            // A cancelled token cancels the inner job; the registration is disposed when the
            // method ends, so no later cancellation reaches the job.
            using var ctHandle = ct.Register(() => job.Cancel());

            await awaitable;
        }

        public async Task GetSearchResults(SearchParameters searchParameters,
            NotifiableConcurrentBag<SearchResult> results,
            CancellationToken ct)
        {
            // The context supplies the ids of the workflows that are currently open, and these are
            // passed on to the inner search.
            var searchContext = _searchContextFactory.Create();

            _currentSearchResults = results;

            await GetDesignerResults(searchParameters, searchContext.OpenedWorkflowsIds, ct);
        }

        private async Task GetDesignerResults(SearchParameters searchParameters, string[] openedWorkflowIds,
            CancellationToken ct)
        {
            using var job = InnerService.GetSearchResults(searchParameters, openedWorkflowIds,
                _projectService.CurrentProject.Directory);
            using var awaitable = job.AsAwaitable();
            using var ctHandle = ct.Register(() => job.Cancel());

            await awaitable;
        }

        protected override void OnAfterConnectToInnerService()
        {
            base.OnAfterConnectToInnerService();
            // Subscribed only after the base has connected, and paired with the unsubscribe in
            // OnBeforeDisconnectFromInnerService.
            InnerService.ResultsReceived += InnerService_ResultsReceived;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            base.OnBeforeDisconnectFromInnerService();
            InnerService.ResultsReceived -= InnerService_ResultsReceived;
        }

        private void InnerService_ResultsReceived(object sender, SearchResult[] e)
        {
            // Each pushed batch goes to the bag from the most recent search call.
            _currentSearchResults.AddRange(e);
        }

        public System.Windows.Media.DrawingImage GetIcon(SearchResult searchResult)
        {
            return _iconService.GetIcon(searchResult);
        }

        public void ClearState()
        {
            InnerService.ClearState();
        }
    }
}
