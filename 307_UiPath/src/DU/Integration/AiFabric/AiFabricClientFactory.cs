using System;
using System.Threading.Tasks;
using UiPath.DU.Integration.Orchestrator;

namespace UiPath.DU.Integration.AiFabric
{
    /// <summary>
    /// Builds the AI Fabric client at the service URL and with the token that the access provider gives
    /// for the AI Fabric scope.
    /// </summary>
    internal static class AiFabricClientFactory
    {
        public static async Task<IAiFabricClient> GetClient(IOrchestratorClientFactory orchestratorClientFactory, IAccessProvider accessProvider)
        {
            if (accessProvider == null)
            {
                throw new ArgumentNullException(nameof(accessProvider));
            }

            var serviceUrl = await accessProvider.GetServiceUrlAsync(AccessProviderScope.AiFabricScope).ConfigureAwait(false);
            if (string.IsNullOrEmpty(serviceUrl))
            {
                throw new InvalidOperationException("No AI Fabric service URL is known.");
            }

            var accessToken = await accessProvider.GetAccessTokenAsync(AccessProviderScope.AiFabricScope).ConfigureAwait(false);
            return new AiFabricClient(new Uri(serviceUrl), accessToken);
        }
    }
}
