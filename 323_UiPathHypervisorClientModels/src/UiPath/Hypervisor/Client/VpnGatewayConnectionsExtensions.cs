namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for VpnGatewayConnections.
    /// </summary>
    public static class VpnGatewayConnectionsExtensions
    {
            /// <summary>
            /// Gets a VpnGatewayConnection given its key.
            /// </summary>
            /// <param name="operations">
            /// The operations group for this extension method.
            /// </param>
            /// <param name="key">
            /// The unique key of entity to retrieve.
            /// </param>
            /// <param name="select">
            /// Selects which properties to include in the response. It can be a comma separated list of properties e.g.
            /// `$select=Property1,Property2`.
            /// </param>
            /// <param name='expand'>
            /// Expands related entities inline. It can be a comma separated list of entities e.g. `$expand=Reference1,Reference2`.
            /// Related entities might support options. Please see the Related Entities section for details e.g.
            /// `$expand=Reference1($select=Property1,Property2;$expand=NestedReference1),Reference2`.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="ODataErrorException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<Models.VpnGatewayConnection> GetVpnGatewayConnectionByKeyAsync(this IVpnGatewayConnections operations, System.Guid key, string select = default(string), string expand = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The null argument is the custom-headers slot, so no extra request headers are
                // sent. ConfigureAwait(false) keeps the continuation off the caller's
                // synchronization context, which lets blocking callers wait on this task without
                // deadlocking on a UI or request context.
                using (var _result = await operations.GetVpnGatewayConnectionByKeyWithHttpMessagesAsync(key, select, expand, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body leaves this method. The using block disposes the
                    // HttpOperationResponse on return, so the status code, headers and raw
                    // response are no longer reachable. Callers that need them should call the
                    // WithHttpMessages method directly.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Deletes a VpnGatewayConnection given its key.
            /// </summary>
            /// <param name="operations">
            /// The operations group for this extension method.
            /// </param>
            /// <param name="key">
            /// The unique key of entity to delete.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="ODataErrorException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task DeleteByKeyAsync(this IVpnGatewayConnections operations, System.Guid key, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.DeleteByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Edits a VpnGateway connection identified by its key.
            /// </summary>
            /// <param name="operations">
            /// The operations group for this extension method.
            /// </param>
            /// <param name="key">
            /// Virtual network gateway connection entity unique identifier
            /// </param>
            /// <param name='body'>
            /// The edit properties body of virtual network gateway connection entity
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="ODataErrorException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<Models.VpnGatewayConnection> EditConnectionByKeyAsync(this IVpnGatewayConnections operations, System.Guid key, Models.VpnGatewayConnectionsEditConnectionParameters body = default(Models.VpnGatewayConnectionsEditConnectionParameters), CancellationToken cancellationToken = default(CancellationToken))
            {
                // A null body is passed through unchanged, because the parameter defaults to null.
                // Whether an empty edit is accepted or rejected is left to the WithHttpMessages
                // method and the service. A non-success status surfaces as ODataErrorException
                // before the using block is entered, so nothing is returned in that case.
                using (var _result = await operations.EditConnectionByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The returned entity is the service's representation after the edit, not the
                    // body that was sent. The response wrapper is disposed once the using block
                    // exits.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Refresh / Update VpnGateway connection
            /// </summary>
            /// <param name="operations">
            /// The operations group for this extension method.
            /// </param>
            /// <param name="key">
            /// Vpn gateway Id.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="ODataErrorException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task RefreshConnectionByKeyAsync(this IVpnGatewayConnections operations, System.Guid key, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.RefreshConnectionByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
