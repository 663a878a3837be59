namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;

    /// <summary>
    /// Extension methods for VpnGateways.
    /// </summary>
    public static class VpnGatewaysExtensions
    {
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='select'>
        /// Select properties to be returned
        /// </param>
        /// <param name='expand'>
        /// Expand related entities
        /// </param>
        /// <param name='filter'>
        /// Filter items by property values
        /// </param>
        /// <param name='orderby'>
        /// Order items by property values
        /// </param>
        /// <param name='top'>
        /// Show only the first n items
        /// </param>
        /// <param name='skip'>
        /// Skip the first n items
        /// </param>
        /// <param name='count'>
        /// Include count of items
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.ODataValueOfIEnumerableOfVpnGateway> GetVpnGatewaysAsync(this IVpnGateways operations, string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Disposing the operation response after reading Body releases the HTTP message, so
            // only the deserialized list survives the call. All seven query options are optional
            // and are forwarded in order; null custom headers are passed.
            using (var _result = await operations.GetVpnGatewaysWithHttpMessagesAsync(select, expand, filter, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
            {
                // Body can be null if the service returned no content; callers must check before
                // use.
                return _result.Body;
            }
        }
        
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='select'>
        /// Select properties to be returned
        /// </param>
        /// <param name='expand'>
        /// Expand related entities
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.VpnGateway> GetVpnGatewayByKeyAsync(this IVpnGateways operations, System.Guid key, string select = default(string), string expand = default(string), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // The key is a Guid, so it is always a non-null value; select and expand are passed
            // through as given.
            using (var _result = await operations.GetVpnGatewayByKeyWithHttpMessagesAsync(key, select, expand, null, cancellationToken).ConfigureAwait(false))
            {
                // Returned after the using block ends, the model object stays valid because it no
                // longer depends on the disposed response.
                return _result.Body;
            }
        }
        
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task DeleteByKeyAsync(this IVpnGateways operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            (await operations.DeleteByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }
        
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.VpnGatewayConnection> CreateConnectionByKeyAsync(this IVpnGateways operations, System.Guid key, UiPath.Hypervisor.Client.Models.VpnGatewaysCreateConnectionParameters body = default(UiPath.Hypervisor.Client.Models.VpnGatewaysCreateConnectionParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // The body defaults to null and is forwarded as is, so any check for a missing body
            // happens in the underlying call, not here.
            using (var _result = await operations.CreateConnectionByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
            {
                // The created connection is taken from the response body before the response is
                // disposed.
                return _result.Body;
            }
        }
        
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.VpnGateway> EditVpnGatewayByKeyAsync(this IVpnGateways operations, System.Guid key, UiPath.Hypervisor.Client.Models.VpnGatewaysEditVpnGatewayParameters body = default(UiPath.Hypervisor.Client.Models.VpnGatewaysEditVpnGatewayParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Like the create call, the edit body may be null and is forwarded unchanged together
            // with the gateway key.
            using (var _result = await operations.EditVpnGatewayByKeyWithHttpMessagesAsync(key, body, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned gateway is the service's view after the edit, read from the
                // response body.
                return _result.Body;
            }
        }
        
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task RedeployByKeyAsync(this IVpnGateways operations, System.Guid key, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            (await operations.RedeployByKeyWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }
        
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.VpnGateway> CreateVpnGatewayAsync(this IVpnGateways operations, UiPath.Hypervisor.Client.Models.VpnGatewaysCreateVpnGatewayParameters body = default(UiPath.Hypervisor.Client.Models.VpnGatewaysCreateVpnGatewayParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Creation takes no key; the new gateway, key included, is read from the response
            // body.
            using (var _result = await operations.CreateVpnGatewayWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
            {
                // Body is extracted before disposal so the caller never touches the disposed HTTP
                // response.
                return _result.Body;
            }
        }
    }
}
