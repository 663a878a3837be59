namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// MachinePools operations.
    /// </summary>
    public partial interface IMachinePools
    {
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfMachinePool>> GetMachinePoolsWithHttpMessagesAsync(string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<MachinePool>> GetMachinePoolByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> DeleteByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<Machine>> CreateMachineByKeyWithHttpMessagesAsync(System.Guid key, MachinePoolsCreateMachineParameters body = default(MachinePoolsCreateMachineParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<MachinePoolCreationOrEditResponse>> EditPoolByKeyWithHttpMessagesAsync(System.Guid key, MachinePoolsEditPoolParameters body = default(MachinePoolsEditPoolParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> HeartbeatByKeyWithHttpMessagesAsync(System.Guid key, MachinePoolsHeartbeatParameters body = default(MachinePoolsHeartbeatParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfMachine>> GetMachinesByKeyWithHttpMessagesAsync(System.Guid key, string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<PoolRobotUnitProperties>> GetRobotUnitByKeyWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<MachinePoolCreationOrEditResponse>> CreateNewPoolWithHttpMessagesAsync(MachinePoolsCreateNewPoolParameters body = default(MachinePoolsCreateNewPoolParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
