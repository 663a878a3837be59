namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The Machines operations, sent through the <see cref="HypervisorClient"/>.
    /// </summary>
    internal partial class Machines : IServiceOperations<HypervisorClient>, IMachines
    {
        public Machines(HypervisorClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public HypervisorClient Client { get; private set; }

        public Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Delete, $"odata/Machines({key})"), customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Snapshot>> CaptureSnapshotByKeyWithHttpMessagesAsync(System.Guid key, MachinesCaptureSnapshotParameters body = default(MachinesCaptureSnapshotParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Machines({key})/CaptureSnapshot").WithBody(body);
            return Client.SendAsync<Snapshot>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfMachineEvent>> GetMachineEventsByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/Machines({key})/GetMachineEvents");
            return Client.SendAsync<ODataValueOfIEnumerableOfMachineEvent>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<PublicIp>> PublicIpByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/Machines({key})/PublicIp");
            return Client.SendAsync<PublicIp>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> ResetAdminCredByKeyWithHttpMessagesAsync(System.Guid key, MachinesResetAdminCredParameters body = default(MachinesResetAdminCredParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Machines({key})/ResetAdminCred").WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<MachineRobotUnitProperties>> GetRobotUnitByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Get, $"odata/Machines({key})/GetRobotUnit");
            return Client.SendAsync<MachineRobotUnitProperties>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SetRdpByKeyWithHttpMessagesAsync(System.Guid key, MachinesSetRdpParameters body = default(MachinesSetRdpParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Machines({key})/SetRdp").WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SetRobotConnectionByKeyWithHttpMessagesAsync(System.Guid key, MachinesSetRobotConnectionParameters body = default(MachinesSetRobotConnectionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Machines({key})/SetRobotConnection").WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StartByKeyWithHttpMessagesAsync(System.Guid key, MachinesStartParameters body = default(MachinesStartParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HypervisorRequest(HttpMethod.Post, $"odata/Machines({key})/Start").WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StopByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync(new HypervisorRequest(HttpMethod.Post, $"odata/Machines({key})/Stop"), customHeaders, cancellationToken);
        }
    }
}
