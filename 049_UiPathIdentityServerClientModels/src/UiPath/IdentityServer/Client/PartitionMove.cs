using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;
using static System.Uri;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// PartitionMove operations: the steps of moving a partition between a source and a destination service.
    /// </summary>
    public partial class PartitionMove : IServiceOperations<IdentityServerApi>, IPartitionMove
    {
        public PartitionMove(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<PropertiesResponse>> GetPartitionMigrationPropertiesForDestinationWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<PropertiesResponse>(HttpMethod.Get, $"api/PartitionMove/Destination/{partitionId}/Properties", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<PropertiesResponse>> GetPartitionMigrationPropertiesForSourceWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<PropertiesResponse>(HttpMethod.Get, $"api/PartitionMove/Source/{partitionId}/Properties", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<CompatibilityReportResponse>> GenerateDataCompatibilityReportOnSourceWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<CompatibilityReportResponse>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/CompatibilityReport", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<CompatibilityReportResponse>> GenerateDataCompatibilityReportOnDestinationWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<CompatibilityReportResponse>(HttpMethod.Post, $"api/PartitionMove/Destination/{partitionId}/CompatibilityReport", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<DataMoveResponse>> RunPreMaintenanceDataMoveOnSourceWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<DataMoveResponse>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/PreMaintenanceDataMove", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<DataMoveResponse>> RunPreMaintenanceDataMoveOnDestinationWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<DataMoveResponse>(HttpMethod.Post, $"api/PartitionMove/Destination/{partitionId}/PreMaintenanceDataMove", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<MaintenanceModeResponse>> StartMaintenanceModeOnSourceWithHttpMessagesAsync(System.Guid partitionId, MaintenanceModeRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<MaintenanceModeResponse>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/MaintenanceMode", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<MaintenanceModeResponse>> StartMaintenanceModeOnDestinationWithHttpMessagesAsync(System.Guid partitionId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<MaintenanceModeResponse>(HttpMethod.Post, $"api/PartitionMove/Destination/{partitionId}/MaintenanceMode", null, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<DataMoveResponse>> RunDataMoveOnSourceWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<DataMoveResponse>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/DataMove", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<DataMoveResponse>> RunDataMoveOnDestinationWithHttpMessagesAsync(System.Guid partitionId, DataMoveRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<DataMoveResponse>(HttpMethod.Post, $"api/PartitionMove/Destination/{partitionId}/DataMove", body, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> FinalizeOnSourceWithHttpMessagesAsync(System.Guid partitionId, FinalizeRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/Finalize", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> FinalizeOnDestinationWithHttpMessagesAsync(System.Guid partitionId, FinalizeRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Post, $"api/PartitionMove/Destination/{partitionId}/Finalize", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<RollbackResponse>> RollbackMigrationOnSourceWithHttpMessagesAsync(System.Guid partitionId, RollbackRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<RollbackResponse>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/Rollback", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<RollbackResponse>> RollbackMigrationOnDestinationWithHttpMessagesAsync(System.Guid partitionId, RollbackRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<RollbackResponse>(HttpMethod.Post, $"api/PartitionMove/Destination/{partitionId}/Rollback", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<DeleteResponse>> DeletePartitionFromSourceWithHttpMessagesAsync(System.Guid partitionId, DeleteRequest body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<DeleteResponse>(HttpMethod.Post, $"api/PartitionMove/Source/{partitionId}/Delete", body, customHeaders, cancellationToken);
    }
}
