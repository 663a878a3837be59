namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The MachinePools operations, sent through the <see cref="HypervisorClient"/>.
    /// </summary>
    internal partial class MachinePools : IServiceOperations<HypervisorClient>, IMachinePools
    {
        public MachinePools(HypervisorClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public HypervisorClient Client { get; private set; }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfMachinePool>> GetMachinePoolsWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, "odata/MachinePools").ODataQuery(select, expand, filter, orderby, top, skip, count);
            return Client.SendAsync<ODataValueOfIEnumerableOfMachinePool>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<MachinePool>> GetMachinePoolByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/MachinePools({key})").ODataQuery(select, expand);
            return Client.SendAsync<MachinePool>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Delete, $"odata/MachinePools({key})"), customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Machine>> CreateMachineByKeyWithHttpMessagesAsync(System.Guid key, MachinePoolsCreateMachineParameters body = default(MachinePoolsCreateMachineParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/MachinePools({key})/CreateMachine").WithBody(body);
            return Client.SendAsync<Machine>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<MachinePoolCreationOrEditResponse>> EditPoolByKeyWithHttpMessagesAsync(System.Guid key, MachinePoolsEditPoolParameters body = default(MachinePoolsEditPoolParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/MachinePools({key})/EditPool").WithBody(body);
            return Client.SendAsync<MachinePoolCreationOrEditResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> HeartbeatByKeyWithHttpMessagesAsync(System.Guid key, MachinePoolsHeartbeatParameters body = default(MachinePoolsHeartbeatParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/MachinePools({key})/Heartbeat").WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfMachine>> GetMachinesByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/MachinePools({key})/GetMachines").ODataQuery(select, expand, filter, orderby, top, skip, count);
            return Client.SendAsync<ODataValueOfIEnumerableOfMachine>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<PoolRobotUnitProperties>> GetRobotUnitByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/MachinePools({key})/GetRobotUnit");
            return Client.SendAsync<PoolRobotUnitProperties>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<MachinePoolCreationOrEditResponse>> CreateNewPoolWithHttpMessagesAsync(MachinePoolsCreateNewPoolParameters body = default(MachinePoolsCreateNewPoolParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, "odata/MachinePools/CreateNewPool").WithBody(body);
            return Client.SendAsync<MachinePoolCreationOrEditResponse>(request, customHeaders, cancellationToken);
        }
    }
}
