using System;
using System.Net.Http;

namespace UiPath.Orchestrator.ResourceCatalog.Client
{
    /// <summary>
    /// Makes catalog clients on one shared HTTP client, addressed from the configured template.
    /// </summary>
    public class ResourceCatalogServiceClientFactory : IResourceCatalogServiceClientFactory
    {
        private static readonly HttpClient SharedHttpClient = new();
        private readonly ResourceCatalogServiceApiConfig _config;

        public ResourceCatalogServiceClientFactory(ResourceCatalogServiceApiConfig config)
        {
            _config = config;
        }

        public IResourceCatalogServiceClient GetClient(ClientInfo clientInfo)
        {
            var baseUri = new Uri(_config.ServiceUrlTemplate.Replace("{accountId}", clientInfo.AccountId).TrimEnd('/') + "/");
            return new ResourceCatalogServiceClient(SharedHttpClient, baseUri);
        }
    }
}
