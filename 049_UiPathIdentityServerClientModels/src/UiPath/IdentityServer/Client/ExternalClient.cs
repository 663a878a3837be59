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
    /// ExternalClient operations: the external applications of a partition and their secrets.
    /// </summary>
    public partial class ExternalClient : IServiceOperations<IdentityServerApi>, IExternalClient
    {
        public ExternalClient(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<IList<ExternalClientDto>>> GetWithHttpMessagesAsync(System.Guid partitionGlobalId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IList<ExternalClientDto>>(HttpMethod.Get, $"api/ExternalClient/{partitionGlobalId}", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<ExternalClientDto>> Get1WithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ExternalClientDto>(HttpMethod.Get, $"api/ExternalClient/{partitionGlobalId}/{EscapeDataString(clientId)}", null, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> UpdateWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, UpdateExternalClientCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Put, $"api/ExternalClient/{partitionGlobalId}/{EscapeDataString(clientId)}", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> DeleteWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/ExternalClient/{partitionGlobalId}/{EscapeDataString(clientId)}", null, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<ExternalClientDto>> CreateWithHttpMessagesAsync(CreateExternalClientCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ExternalClientDto>(HttpMethod.Post, "api/ExternalClient", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<string>> GenerateSecretWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<string>(HttpMethod.Post, $"api/ExternalClient/{partitionGlobalId}/{EscapeDataString(clientId)}/Secret", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<SecretDto>> GenerateSecret1WithHttpMessagesAsync(CreateClientSecretCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<SecretDto>(HttpMethod.Post, "api/ExternalClient/Secret", body, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> DeleteSecretWithHttpMessagesAsync(System.Guid partitionGlobalId, long secretId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/ExternalClient/{partitionGlobalId}/Secret/{secretId}", null, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
