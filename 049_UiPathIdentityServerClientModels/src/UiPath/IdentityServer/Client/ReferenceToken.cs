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
    /// ReferenceToken operations: personal reference tokens and their exchange for access tokens.
    /// </summary>
    public partial class ReferenceToken : IServiceOperations<IdentityServerApi>, IReferenceToken
    {
        public ReferenceToken(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<string>> CreateTokenWithHttpMessagesAsync(CreateReferenceTokenCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<string>(HttpMethod.Post, "api/ReferenceToken", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<IList<ReferenceTokenDto>>> GetTokensWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IList<ReferenceTokenDto>>(HttpMethod.Get, "api/ReferenceToken", null, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> BulkDeleteTokensWithHttpMessagesAsync(BulkDeleteReferenceTokensCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, "api/ReferenceToken", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<ReferenceTokenDto>> GetTokenWithHttpMessagesAsync(string referenceTokenId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<ReferenceTokenDto>(HttpMethod.Get, $"api/ReferenceToken/{EscapeDataString(referenceTokenId)}", null, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> DeleteTokenWithHttpMessagesAsync(string referenceTokenId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/ReferenceToken/{EscapeDataString(referenceTokenId)}", null, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<string>> RegenerateTokenWithHttpMessagesAsync(string referenceTokenId, RegenerateReferenceTokenCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<string>(HttpMethod.Put, $"api/ReferenceToken/{EscapeDataString(referenceTokenId)}/Regenerate", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<UserAccessTokenDto>> ExchangeReferenceTokenWithHttpMessagesAsync(string body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<UserAccessTokenDto>(HttpMethod.Post, "api/ReferenceToken/Exchange", body, customHeaders, cancellationToken);
    }
}
