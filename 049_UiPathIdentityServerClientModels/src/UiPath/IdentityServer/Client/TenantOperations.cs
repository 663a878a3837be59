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
    /// Tenant operations.
    /// </summary>
    public partial class TenantOperations : IServiceOperations<IdentityServerApi>, ITenantOperations
    {
        public TenantOperations(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public async Task<HttpOperationResponse> CreateOrUpdateTenantWithHttpMessagesAsync(CreateTenantCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Post, "api/Tenant", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> UpdateTenantWithHttpMessagesAsync(System.Guid tenantGlobalId, UpdateTenantCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Put, $"api/Tenant/{tenantGlobalId}", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> DeleteTenantWithHttpMessagesAsync(System.Guid tenantGlobalId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/Tenant/{tenantGlobalId}", null, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
