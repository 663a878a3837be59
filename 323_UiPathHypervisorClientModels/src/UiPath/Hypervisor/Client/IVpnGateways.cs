namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// VpnGateways operations.
    /// </summary>
    public partial interface IVpnGateways
    {
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfVpnGateway>> GetVpnGatewaysWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<VpnGateway>> GetVpnGatewayByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<VpnGatewayConnection>> CreateConnectionByKeyWithHttpMessagesAsync(System.Guid key, VpnGatewaysCreateConnectionParameters body = default(VpnGatewaysCreateConnectionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<VpnGateway>> EditVpnGatewayByKeyWithHttpMessagesAsync(System.Guid key, VpnGatewaysEditVpnGatewayParameters body = default(VpnGatewaysEditVpnGatewayParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> RedeployByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<VpnGateway>> CreateVpnGatewayWithHttpMessagesAsync(VpnGatewaysCreateVpnGatewayParameters body = default(VpnGatewaysCreateVpnGatewayParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
