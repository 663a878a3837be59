namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// VpnGatewayConnections operations.
    /// </summary>
    public partial interface IVpnGatewayConnections
    {
        Task<HttpOperationResponse<VpnGatewayConnection>> GetVpnGatewayConnectionByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<VpnGatewayConnection>> EditConnectionByKeyWithHttpMessagesAsync(System.Guid key, VpnGatewayConnectionsEditConnectionParameters body = default(VpnGatewayConnectionsEditConnectionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> RefreshConnectionByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
