/*
 * Checks requests for the two provider steps, each taking the same argument types as its matching
 * provider method. It returns an OperationResult whose Error carries the failure message.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Helpers;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;

public interface ITenantMigrationValidator
{
    /// <summary>
    /// Takes the same arguments as ITenantMigrationProvider.PreMaintenanceDataMoveAsync.
    /// </summary>
    public Task<OperationResult> ValidatePreMaintenanceRequestAsync(
        Guid tenantId,
        TenantMigrationRole role,
        TenantMigrationDataMoveRequest request);

    /// <summary>
    /// Takes the same arguments as ITenantMigrationProvider.SetTenantInMaintenanceModeAsync.
    /// </summary>
    public Task<OperationResult> ValidateMaintenanceRequestAsync(
        Guid tenantId,
        TenantMigrationRole role,
        TenantMigrationRequest request);
}
