namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Tenants operations.
    /// </summary>
    public partial interface ITenants
    {
        Task<HttpOperationResponse<TenantProvisioningUpdateResponse>> EnableOrDisableByKeyWithHttpMessagesAsync(System.Guid key, TenantProvisioningUpdateRequest body = default(TenantProvisioningUpdateRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<TenantProvisioningDeleteResponse>> DeleteByKeyWithHttpMessagesAsync(System.Guid key, TenantProvisioningDeleteRequest body = default(TenantProvisioningDeleteRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<TenantProvisioningUpdateResponse>> RestoreByKeyWithHttpMessagesAsync(System.Guid key, TenantProvisioningUpdateRequest body = default(TenantProvisioningUpdateRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
