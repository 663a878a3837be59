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
    /// ExternalIdentityProvider operations, on the service's api/ExternalIdentityProvider routes.
    /// </summary>
    public partial class ExternalIdentityProvider : IServiceOperations<IdentityServerApi>, IExternalIdentityProvider
    {
        public ExternalIdentityProvider(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<IList<ExternalIdentityProviderDto>>> GetExternalIdentityProvidersWithHttpMessagesAsync(System.Guid? partitionGlobalId = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IList<ExternalIdentityProviderDto>>(HttpMethod.Get, "api/ExternalIdentityProvider" + (partitionGlobalId == null ? string.Empty : $"?partitionGlobalId={partitionGlobalId}"), null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<ExternalIdentityProviderDto>> CreateExternalIdentityProviderWithHttpMessagesAsync(CreateExternalIdentityProviderCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ExternalIdentityProviderDto>(HttpMethod.Post, "api/ExternalIdentityProvider", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<ExternalIdentityProviderDto>> GetExternalIdentityProviderWithHttpMessagesAsync(int externalIdentityProviderId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ExternalIdentityProviderDto>(HttpMethod.Get, $"api/ExternalIdentityProvider/{externalIdentityProviderId}", null, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> UpdateExternalIdentityProviderWithHttpMessagesAsync(int externalIdentityProviderId, UpdateExternalIdentityProviderCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Put, $"api/ExternalIdentityProvider/{externalIdentityProviderId}", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> DeleteWithHttpMessagesAsync(int externalIdentityProviderId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/ExternalIdentityProvider/{externalIdentityProviderId}", null, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<ExternalIdentityProviderDto>> GenerateTemplateWithHttpMessagesAsync(CreateExternalIdentityProviderCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ExternalIdentityProviderDto>(HttpMethod.Post, "api/ExternalIdentityProvider/GenerateTemplate", body, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> SetIsExclusiveWithHttpMessagesAsync(int externalIdentityProviderId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Put, $"api/ExternalIdentityProvider/{externalIdentityProviderId}/IsExclusive", null, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
