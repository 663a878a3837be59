/*
 * Records tenant migrations and looks them up by correlation id or by tenant, through a
 * unit-of-work service built on a generic entity base class. CreateIfNotExistsAsync first calls
 * GetByCorrelationIdAsync and writes a new record only when that lookup finds nothing. Each lookup
 * filters the base class's queryable, takes the first match or null, and hands the result to the
 * mapper to produce a DTO.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Commands;
using UiPath.TestManagementHub.TenantMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TenantMigration.Domain;
using UiPath.TestManagementHub.TenantMigration.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TenantMigration.Services;

[UnitOfWork]
public class TenantMigrationService :
    BaseEntityWithIdService<TenantMigrationDbContext, TenantMigrationEntity, TenantMigrationDto>,
    ITenantMigrationService
{
    public TenantMigrationService(
        IDbContextProvider<TenantMigrationDbContext> dbContextProvider,
        IServiceUtilities<TenantMigrationService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task CreateIfNotExistsAsync(string migrationCorrelationId, Guid tenantId, Abstractions.Enums.TenantMigrationRole role)
    {
        // Only the correlation id decides whether a record exists. A stored record's tenant and
        // role are not compared, so a call with the same id but another tenant or role returns
        // without any change.
        var existing = await GetByCorrelationIdAsync(migrationCorrelationId);
        if (existing != null)
        {
            return;
        }

        // New records always start as Running, with StartTime taken from UtcNow.
        var command = new CreateTenantMigration
        {
            MigrationCorrelationId = migrationCorrelationId,
            TenantId = tenantId,
            Role = role,
            Status = Abstractions.Enums.TenantMigrationStatus.Running,
            StartTime = DateTime.UtcNow,
            Created = DateTime.UtcNow
        };

        await CreateEntityAsync(command);
    }

    public async Task<TenantMigrationDto?> GetByCorrelationIdAsync(string migrationCorrelationId)
    {
        // There is no ordering, so if several records share this id, which one comes back is not
        // fixed.
        var entity = await GetQueryable()
            .Where(e => e.MigrationCorrelationId == migrationCorrelationId)
            .FirstOrDefaultAsync(CancellationToken);

        return _mapper.Map<TenantMigrationDto>(entity);
    }

    public async Task<TenantMigrationDto?> GetTenantActiveMigrationAsync(Guid tenantId)
    {
        // Finds only a Running move. If a tenant has several, any one of them may be returned.
        var entity = await GetQueryable()
            .Where(e => e.TenantId == tenantId && e.Status == Abstractions.Enums.TenantMigrationStatus.Running)
            .FirstOrDefaultAsync(CancellationToken);

        return _mapper.Map<TenantMigrationDto>(entity);
    }
}
