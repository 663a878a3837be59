/*
 * Four tenant-side migration operations, each keyed by tenant id and role. The types link the
 * steps. A compatibility response returns a checksum that the data-move request can carry back.
 * The properties response yields a dictionary of the same type as the data-move request's
 * PeerProperties.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;

public interface ITenantMigrationProvider
{
    public Task<TenantMigrationCompatibilityResponse> GenerateCompatibilityReportAsync(
        Guid tenantId,
        TenantMigrationRole role,
        TenantMigrationRequest request);

    public Task<TenantMigrationDataMoveResponse> PreMaintenanceDataMoveAsync(
        Guid tenantId, 
        TenantMigrationRole role,
        TenantMigrationDataMoveRequest request);

    /// <summary>
    /// The result's Properties dictionary matches TenantMigrationDataMoveRequest.PeerProperties by
    /// type.
    /// </summary>
    public Task<TenantMigrationPropertiesResponse> GetPeerPropertiesAsync(
        Guid tenantId, 
        TenantMigrationRole role);

    public Task<TenantMigrationResponse> SetTenantInMaintenanceModeAsync(
        Guid tenantId, 
        TenantMigrationRole role,
        TenantMigrationRequest request);
}
