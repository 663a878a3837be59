using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ClientTemplate operations: clients created from a template, and their secrets.
    /// </summary>
    public partial interface IClientTemplate
    {
        Task<HttpOperationResponse<IList<ClientTemplateDto>>> GetClientTemplatesWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ClientDto>> CreateClientFromTemplateWithHttpMessagesAsync(CreateClientFromTemplateCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ClientDto>> GetClientWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteClientWithHttpMessagesAsync(System.Guid partitionGlobalId, string clientId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<ClientDto>> UpdateClientWithHttpMessagesAsync(string clientId, object body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<SecretDto>> GenerateSecretWithHttpMessagesAsync(CreateClientSecretCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteSecretWithHttpMessagesAsync(System.Guid partitionGlobalId, long secretId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
