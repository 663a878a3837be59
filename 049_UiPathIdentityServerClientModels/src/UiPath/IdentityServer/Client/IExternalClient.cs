using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ExternalClient operations: the external applications of a partition and their secrets.
    /// </summary>
    public partial interface IExternalClient
    {
        Task<HttpOperationResponse<IList<ExternalClientDto>>> GetWithHttpMessagesAsync(System.Guid partitionGlobalId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ExternalClientDto>> Get1WithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> UpdateWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, UpdateExternalClientCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ExternalClientDto>> CreateWithHttpMessagesAsync(CreateExternalClientCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<string>> GenerateSecretWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<SecretDto>> GenerateSecret1WithHttpMessagesAsync(CreateClientSecretCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteSecretWithHttpMessagesAsync(System.Guid partitionGlobalId, long secretId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
