using Microsoft.Rest;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Hypervisor.Client.Models;

namespace UiPath.Hypervisor.Client
{
    /// <summary>
    /// Extension methods for Tenants.
    /// </summary>
    public static class TenantsExtensions
    {
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The key.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <exception cref="Microsoft.Rest.SerializationException">
            /// Thrown when unable to deserialize the response
            /// </exception>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.TenantProvisioningUpdateResponse> EnableOrDisableByKeyAsync(this ITenants operations, System.Guid key, UiPath.Hypervisor.Client.Models.TenantProvisioningUpdateRequest body = default(UiPath.Hypervisor.Client.Models.TenantProvisioningUpdateRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null for the custom headers argument sends only the default headers.
                // ConfigureAwait(false) avoids resuming on the caller's synchronization context,
                // which keeps callers that block on the task from deadlocking.
                using (var _result = await operations.EnableOrDisableByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response wrapper, which
                    // releases the underlying HTTP request and response. After that, only the
                    // deserialized body object is returned, so callers never see the status code
                    // or headers.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The key.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <exception cref="Microsoft.Rest.SerializationException">
            /// Thrown when unable to deserialize the response
            /// </exception>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.TenantProvisioningDeleteResponse> DeleteByKeyAsync(this ITenants operations, System.Guid key, UiPath.Hypervisor.Client.Models.TenantProvisioningDeleteRequest body = default(UiPath.Hypervisor.Client.Models.TenantProvisioningDeleteRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // A null body is passed through unchanged. Whether an empty request is valid for
                // deletion is decided by the operations implementation and the service, not here.
                using (var _result = await operations.DeleteByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Failures surface as HttpOperationException or SerializationException thrown
                    // by the awaited call, so this line is reached only on a response the
                    // operations group accepted.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The key.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <exception cref="Microsoft.Rest.SerializationException">
            /// Thrown when unable to deserialize the response
            /// </exception>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.TenantProvisioningUpdateResponse> RestoreByKeyAsync(this ITenants operations, System.Guid key, UiPath.Hypervisor.Client.Models.TenantProvisioningUpdateRequest body = default(UiPath.Hypervisor.Client.Models.TenantProvisioningUpdateRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Restore shares its request and response models with enable or disable, so a
                // change to those models affects both calls.
                using (var _result = await operations.RestoreByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized body may still be null if the service returned no content.
                    return _result.Body;
                }
            }

    }
}
