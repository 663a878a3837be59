using System;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.Activities.Contracts;
using UiPath.Orchestrator.Client;

namespace UiPath.DU.Integration.Orchestrator
{
    /// <summary>
    /// The Orchestrator API client at the URL and with the token that the access provider gives for the
    /// Orchestrator scope.
    /// </summary>
    internal sealed class OrchestratorClientFactory : IOrchestratorClientFactory
    {
        public static IOrchestratorClientFactory Instance { get; } = new OrchestratorClientFactory();

        private OrchestratorClientFactory()
        {
        }

        public async Task<IUiPathWebApi> GetClient(IAccessProvider accessProvider, IWorkflowRuntime workflowRuntime)
        {
            var serviceUrl = await accessProvider.GetServiceUrlAsync(AccessProviderScope.OrchestratorScope).ConfigureAwait(false);
            var accessToken = await accessProvider.GetAccessTokenAsync(AccessProviderScope.OrchestratorScope).ConfigureAwait(false);
            return new UiPathWebApi(new Uri(serviceUrl), new TokenCredentials(accessToken));
        }
    }
}
