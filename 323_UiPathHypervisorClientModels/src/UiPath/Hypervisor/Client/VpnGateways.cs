namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The VpnGateways operations, sent through the <see cref="HypervisorClient"/>.
    /// </summary>
    internal partial class VpnGateways : IServiceOperations<HypervisorClient>, IVpnGateways
    {
        public VpnGateways(HypervisorClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public HypervisorClient Client { get; private set; }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfVpnGateway>> GetVpnGatewaysWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, "odata/VpnGateways").ODataQuery(select, expand, filter, orderby, top, skip, count);
            return Client.SendAsync<ODataValueOfIEnumerableOfVpnGateway>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<VpnGateway>> GetVpnGatewayByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/VpnGateways({key})").ODataQuery(select, expand);
            return Client.SendAsync<VpnGateway>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Delete, $"odata/VpnGateways({key})"), customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<VpnGatewayConnection>> CreateConnectionByKeyWithHttpMessagesAsync(System.Guid key, VpnGatewaysCreateConnectionParameters body = default(VpnGatewaysCreateConnectionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/VpnGateways({key})/CreateConnection").WithBody(body);
            return Client.SendAsync<VpnGatewayConnection>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<VpnGateway>> EditVpnGatewayByKeyWithHttpMessagesAsync(System.Guid key, VpnGatewaysEditVpnGatewayParameters body = default(VpnGatewaysEditVpnGatewayParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/VpnGateways({key})/EditVpnGateway").WithBody(body);
            return Client.SendAsync<VpnGateway>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> RedeployByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Post, $"odata/VpnGateways({key})/Redeploy"), customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<VpnGateway>> CreateVpnGatewayWithHttpMessagesAsync(VpnGatewaysCreateVpnGatewayParameters body = default(VpnGatewaysCreateVpnGatewayParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, "odata/VpnGateways/CreateVpnGateway").WithBody(body);
            return Client.SendAsync<VpnGateway>(request, customHeaders, cancellationToken);
        }
    }
}
