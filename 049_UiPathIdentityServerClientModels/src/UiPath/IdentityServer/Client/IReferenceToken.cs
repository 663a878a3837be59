using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ReferenceToken operations: personal reference tokens and their exchange for access tokens.
    /// </summary>
    public partial interface IReferenceToken
    {
        Task<HttpOperationResponse<string>> CreateTokenWithHttpMessagesAsync(CreateReferenceTokenCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<IList<ReferenceTokenDto>>> GetTokensWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> BulkDeleteTokensWithHttpMessagesAsync(BulkDeleteReferenceTokensCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ReferenceTokenDto>> GetTokenWithHttpMessagesAsync(string referenceTokenId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteTokenWithHttpMessagesAsync(string referenceTokenId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<string>> RegenerateTokenWithHttpMessagesAsync(string referenceTokenId, RegenerateReferenceTokenCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<UserAccessTokenDto>> ExchangeReferenceTokenWithHttpMessagesAsync(string body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
