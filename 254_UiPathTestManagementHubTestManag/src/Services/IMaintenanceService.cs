using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Services;

/// <summary>
/// Maintenance control per tenant, extending the read-only maintenance queries.
/// </summary>
public interface IMaintenanceService : IMaintenanceQueryService
{
    /// <summary>
    /// Gets the maintenance information for a tenant
    /// </summary>
    /// <param name="tenantId">Tenant to retrieve info for</param>
    /// <returns>Data access info for the tenant</returns>
    Task<MaintenanceDto> GetTenantMaintenanceInfoAsync(Guid tenantId);

    /// <summary>
    /// Starts a maintenance phase.
    /// </summary>
    /// <param name="phase">The phase to start.</param>
    /// <param name="tenantId">The tenant ID.</param>
    /// <returns>The state of the maintenance after the phase.</returns>
    Task<MaintenanceDto> StartAsync(MaintenanceState phase, Guid tenantId);

    /// <summary>
    /// Ends the maintenance phase.
    /// </summary>
    /// <returns>The state of the maintenance after the phase.</returns>
    Task<MaintenanceDto> EndAsync(Guid tenantId);
}
