using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;
using static System.Uri;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ClientTemplate operations: clients created from a template, and their secrets.
    /// </summary>
    public partial class ClientTemplate : IServiceOperations<IdentityServerApi>, IClientTemplate
    {
        public ClientTemplate(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<IList<ClientTemplateDto>>> GetClientTemplatesWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IList<ClientTemplateDto>>(HttpMethod.Get, "api/ClientTemplate", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<ClientDto>> CreateClientFromTemplateWithHttpMessagesAsync(CreateClientFromTemplateCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ClientDto>(HttpMethod.Post, "api/ClientTemplate", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<ClientDto>> GetClientWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ClientDto>(HttpMethod.Get, $"api/ClientTemplate/{partitionGlobalId}/{EscapeDataString(clientId)}", null, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> DeleteClientWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/ClientTemplate/{partitionGlobalId}/{EscapeDataString(clientId)}", null, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<ClientDto>> UpdateClientWithHttpMessagesAsync(string clientId, object body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ClientDto>(HttpMethod.Put, $"api/ClientTemplate/{EscapeDataString(clientId)}", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<SecretDto>> GenerateSecretWithHttpMessagesAsync(CreateClientSecretCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<SecretDto>(HttpMethod.Post, "api/ClientTemplate/Secret", body, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> DeleteSecretWithHttpMessagesAsync(System.Guid partitionGlobalId, long secretId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/ClientTemplate/{partitionGlobalId}/Secret/{secretId}", null, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
