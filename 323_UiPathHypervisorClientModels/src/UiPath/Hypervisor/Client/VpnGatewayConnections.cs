namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The VpnGatewayConnections operations, sent through the <see cref="HypervisorClient"/>.
    /// </summary>
    internal partial class VpnGatewayConnections : IServiceOperations<HypervisorClient>, IVpnGatewayConnections
    {
        public VpnGatewayConnections(HypervisorClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public HypervisorClient Client { get; private set; }

        public Task<HttpOperationResponse<VpnGatewayConnection>> GetVpnGatewayConnectionByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/VpnGatewayConnections({key})").ODataQuery(select, expand);
            return Client.SendAsync<VpnGatewayConnection>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Delete, $"odata/VpnGatewayConnections({key})"), customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<VpnGatewayConnection>> EditConnectionByKeyWithHttpMessagesAsync(System.Guid key, VpnGatewayConnectionsEditConnectionParameters body = default(VpnGatewayConnectionsEditConnectionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/VpnGatewayConnections({key})/EditConnection").WithBody(body);
            return Client.SendAsync<VpnGatewayConnection>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> RefreshConnectionByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Post, $"odata/VpnGatewayConnections({key})/RefreshConnection"), customHeaders, cancellationToken);
        }
    }
}
