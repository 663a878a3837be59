using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Tenant operations.
    /// </summary>
    public partial interface ITenantOperations
    {
        Task<HttpOperationResponse> CreateOrUpdateTenantWithHttpMessagesAsync(CreateTenantCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> UpdateTenantWithHttpMessagesAsync(System.Guid tenantGlobalId, UpdateTenantCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteTenantWithHttpMessagesAsync(System.Guid tenantGlobalId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
