namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Machines operations.
    /// </summary>
    public partial interface IMachines
    {
        Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<Snapshot>> CaptureSnapshotByKeyWithHttpMessagesAsync(System.Guid key, MachinesCaptureSnapshotParameters body = default(MachinesCaptureSnapshotParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfMachineEvent>> GetMachineEventsByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<PublicIp>> PublicIpByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> ResetAdminCredByKeyWithHttpMessagesAsync(System.Guid key, MachinesResetAdminCredParameters body = default(MachinesResetAdminCredParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<MachineRobotUnitProperties>> GetRobotUnitByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> SetRdpByKeyWithHttpMessagesAsync(System.Guid key, MachinesSetRdpParameters body = default(MachinesSetRdpParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> SetRobotConnectionByKeyWithHttpMessagesAsync(System.Guid key, MachinesSetRobotConnectionParameters body = default(MachinesSetRobotConnectionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> StartByKeyWithHttpMessagesAsync(System.Guid key, MachinesStartParameters body = default(MachinesStartParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> StopByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
