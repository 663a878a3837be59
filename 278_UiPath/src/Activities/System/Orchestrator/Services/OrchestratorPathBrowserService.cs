/*
 * Lists Orchestrator folders for a browse dialog. Each GetChildrenAsync call resolves the
 * Orchestrator URL through the access provider and builds a fresh client. That client's HTTP
 * client carries an access provider derived from the same token provider. The call then fetches
 * the folders and turns each one into a folder BrowserItem. The client and the folder response are
 * kept in fields that every call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using UiPath.Platform.ResourceHandling;
using UiPath.Shared.Orchestrator;

namespace UiPath.Activities.System.Orchestrator.Services
{
    /// <inheritdoc />
    internal class OrchestratorPathBrowserService : IBrowserService
    {
        private readonly IAccessProvider _tokenProvider;
        private OrchestratorActivitiesClient _orchestrator;
        private ODataResponseListFolderDto _folders;

        /// <inheritdoc />
        public OrchestratorPathBrowserService(IAccessProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<BrowserItem>> GetChildrenAsync(BrowserItem parent = null, string filter = null, CancellationToken ct = default)
        {
            var items = new List<BrowserItem>();

            var uri = await _tokenProvider.GetResourceUrl(OrchestratorConstants.OrchestratorScopeName);
            _orchestrator = new OrchestratorActivitiesClient(new Uri(uri), CreateHttpClient());

            _folders = await _orchestrator.Folders.GetFoldersAsync(ct: ct);

            // A response with no folder list produces an empty result rather than an error.
            foreach (var folder in _folders?.Value ?? Enumerable.Empty<FolderDto>())
            {
                // The item ID is the folder's Id converted to text, and FullName is its fully
                // qualified name.
                items.Add(new BrowserItem
                {
                    ID = folder.Id.ToString(),
                    FullName = folder.FullyQualifiedName,
                    IsFolder = true,
                });
            }

            return items;
        }

        private HttpClient CreateHttpClient()
        {
            var requestContext = new OrchestratorRequestContext
            {
                AccessProvider = new AccessProviderFactory().CreateAccessProvider(_tokenProvider),
            };

            // Every request made through this client uses the shared default Orchestrator timeout.
            return HttpClientFactory.Create(OrchestratorConstants.DefaultOrchestratorTimeout, requestContext);
        }
    }
}
