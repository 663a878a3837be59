/*
 * Forwards object-library requests for a workflow file to the inner client held by the proxy base
 * class, identifying the workflow by its open document's WorkflowId. AddToLibrary first opens the
 * file through the document service under a busy indicator. RefreshLibraryContent acts only on a
 * document that is already open and otherwise returns without doing anything.
 */
using UiPath.Project;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserDesignerProxy : MarshalByRefServiceProxyBase<IObjectBrowserDesignerProxyClient>, IObjectBrowserDesignerService
    {
        private readonly IBusyService _busyService;
        private readonly IDocumentService _documentService;

        public ObjectBrowserDesignerProxy(IAppDomainController appDomainController, IBusyService busyService, IDocumentService documentService) : base(appDomainController)
        {
            _busyService = busyService;
            _documentService = documentService;
        }

        public async Task AddToLibrary(string workflow, string activityId)
        {
            var document = await OpenDocument(workflow);
            if (document == null)
            {
                return;
            }

            // The awaitable returned by the inner service and the task built from it are both
            // disposed after the await finishes.
            using (var awaitable = InnerService.AddToLibrary(document.WorkflowId, activityId))
            using (var task = awaitable.AsAwaitable()) await task;
        }

        public async Task RefreshLibraryContent(string workflow, IReadOnlyCollection<string> activityIds)
        {
            // Each open document's path is compared with IsPathEqual and the first match wins. A
            // match that is not a workflow document is treated as not open.
            var document = FindOpenedDocument(workflow);
            if (document == null)
            {
                return;
            }

            using (var awaitable = InnerService.RefreshLibraryContent(document.WorkflowId, activityIds))
            using (var task = awaitable.AsAwaitable()) await task;
        }

        private IWorkflowDocument FindOpenedDocument(string workflow)
        {
            return _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(workflow)) as IWorkflowDocument;
        }

        /// <summary>
        /// The busy indicator stays active until the open succeeds or fails. CallerMemberName fills
        /// callingMethod, so a failed open from AddToLibrary traces "AddToLibrary: Failed to open
        /// document" and returns null.
        /// </summary>
        private async Task<IWorkflowDocument> OpenDocument(string workflow, [CallerMemberName] string callingMethod = null)
        {
            using (_busyService.Begin(strings.LoadingBusyMessage))
            {
                var information = new OpenInformation { Path = workflow };
                var document = (await _documentService.OpenAsync(information)) as IWorkflowDocument;
                if (document == null)
                {
                    Trace.TraceError($"{callingMethod}: Failed to open document");
                    return null;
                }
                return document;
            }
        }
    }
}
