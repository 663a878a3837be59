using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Core.IdentityServer
{
    /// <summary>
    /// Reads the identity service's discovery document (its endpoints).
    /// </summary>
    public interface IIdentityServerDiscoveryClient
    {
        Task<DiscoveryDocumentResponse> GetDiscoveryDocumentAsync();
    }

    public class IdentityServerDiscoveryClient : IIdentityServerDiscoveryClient
    {
        private readonly IdentityServerConfiguration _configuration;
        private readonly IHttpClientFactory _clientFactory;

        public IdentityServerDiscoveryClient(IOptions<IdentityServerConfiguration> configuration, IHttpClientFactory clientFactory)
        {
            _configuration = configuration.Value;
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// The document at the configured authority; a failure comes back as an error response.
        /// </summary>
        public Task<DiscoveryDocumentResponse> GetDiscoveryDocumentAsync()
            => _clientFactory.CreateClient().GetDiscoveryDocumentAsync(_configuration.Authority);
    }
}
