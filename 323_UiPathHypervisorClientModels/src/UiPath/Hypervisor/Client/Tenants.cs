namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The Tenants operations, sent through the <see cref="HypervisorClient"/>.
    /// </summary>
    internal partial class Tenants : IServiceOperations<HypervisorClient>, ITenants
    {
        public Tenants(HypervisorClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public HypervisorClient Client { get; private set; }

        public Task<HttpOperationResponse<TenantProvisioningUpdateResponse>> EnableOrDisableByKeyWithHttpMessagesAsync(System.Guid key, TenantProvisioningUpdateRequest body = default(TenantProvisioningUpdateRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Tenants({key})/EnableOrDisable").WithBody(body);
            return Client.SendAsync<TenantProvisioningUpdateResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<TenantProvisioningDeleteResponse>> DeleteByKeyWithHttpMessagesAsync(System.Guid key, TenantProvisioningDeleteRequest body = default(TenantProvisioningDeleteRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Delete, $"odata/Tenants({key})").WithBody(body);
            return Client.SendAsync<TenantProvisioningDeleteResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<TenantProvisioningUpdateResponse>> RestoreByKeyWithHttpMessagesAsync(System.Guid key, TenantProvisioningUpdateRequest body = default(TenantProvisioningUpdateRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Tenants({key})/Restore").WithBody(body);
            return Client.SendAsync<TenantProvisioningUpdateResponse>(request, customHeaders, cancellationToken);
        }
    }
}
