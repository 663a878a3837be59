/*
 * Persistence for migration records. It can create a record for a correlation id when none exists,
 * look one up by correlation id, or find a tenant's active migration.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;

public interface ITenantMigrationService
{
    public Task CreateIfNotExistsAsync(
        string migrationCorrelationId, 
        Guid tenantId, 
        TenantMigrationRole role);

    public Task<TenantMigrationDto> GetByCorrelationIdAsync(string migrationCorrelationId);

    public Task<TenantMigrationDto> GetTenantActiveMigrationAsync(Guid tenantId);
}
