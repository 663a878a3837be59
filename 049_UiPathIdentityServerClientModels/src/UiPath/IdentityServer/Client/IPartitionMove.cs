using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// PartitionMove operations: the steps of moving a partition between a source and a destination service.
    /// </summary>
    public partial interface IPartitionMove
    {
        Task<HttpOperationResponse<PropertiesResponse>> GetPartitionMigrationPropertiesForDestinationWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<PropertiesResponse>> GetPartitionMigrationPropertiesForSourceWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<CompatibilityReportResponse>> GenerateDataCompatibilityReportOnSourceWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<CompatibilityReportResponse>> GenerateDataCompatibilityReportOnDestinationWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<DataMoveResponse>> RunPreMaintenanceDataMoveOnSourceWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<DataMoveResponse>> RunPreMaintenanceDataMoveOnDestinationWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<MaintenanceModeResponse>> StartMaintenanceModeOnSourceWithHttpMessagesAsync(System.Guid partitionId, MaintenanceModeRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<MaintenanceModeResponse>> StartMaintenanceModeOnDestinationWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<DataMoveResponse>> RunDataMoveOnSourceWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<DataMoveResponse>> RunDataMoveOnDestinationWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> FinalizeOnSourceWithHttpMessagesAsync(System.Guid partitionId, FinalizeRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> FinalizeOnDestinationWithHttpMessagesAsync(System.Guid partitionId, FinalizeRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<RollbackResponse>> RollbackMigrationOnSourceWithHttpMessagesAsync(System.Guid partitionId, RollbackRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<RollbackResponse>> RollbackMigrationOnDestinationWithHttpMessagesAsync(System.Guid partitionId, RollbackRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<DeleteResponse>> DeletePartitionFromSourceWithHttpMessagesAsync(System.Guid partitionId, DeleteRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
