using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ExternalIdentityProvider operations, on the service's api/ExternalIdentityProvider routes.
    /// </summary>
    public partial interface IExternalIdentityProvider
    {
        Task<HttpOperationResponse<IList<ExternalIdentityProviderDto>>> GetExternalIdentityProvidersWithHttpMessagesAsync(System.Guid? partitionGlobalId = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ExternalIdentityProviderDto>> CreateExternalIdentityProviderWithHttpMessagesAsync(CreateExternalIdentityProviderCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ExternalIdentityProviderDto>> GetExternalIdentityProviderWithHttpMessagesAsync(int externalIdentityProviderId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> UpdateExternalIdentityProviderWithHttpMessagesAsync(int externalIdentityProviderId, UpdateExternalIdentityProviderCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteWithHttpMessagesAsync(int externalIdentityProviderId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ExternalIdentityProviderDto>> GenerateTemplateWithHttpMessagesAsync(CreateExternalIdentityProviderCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> SetIsExclusiveWithHttpMessagesAsync(int externalIdentityProviderId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
