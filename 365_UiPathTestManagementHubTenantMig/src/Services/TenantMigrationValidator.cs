/*
 * Decides whether a tenant migration request may proceed, in two phases: before maintenance and
 * during maintenance. Each public method runs its checks in sequence and returns the first failed
 * OperationResult, or the last result when all pass. The checks combine the tenant's active
 * migration from the migration service, tenant lookups from the tenant info service and the
 * tenant's maintenance state. The role decides whether the source or the destination tenant rules
 * apply.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TenantMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Helpers;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TenantMigration.Services;

public class TenantMigrationValidator : ITenantMigrationValidator
{
    private readonly ITenantMigrationService _tenantMigrationService;
    private readonly ITenantInfoService _tenantInfoService;
    private readonly IMaintenanceService _maintenanceService;
    private readonly IServiceUtilities<TenantMigrationValidator> _serviceUtilities;

    public TenantMigrationValidator(
        ITenantMigrationService tenantMigrationService,
        ITenantInfoService tenantInfoService,
        IMaintenanceService maintenanceService,
        IServiceUtilities<TenantMigrationValidator> serviceUtilities)
    {
        _tenantMigrationService = tenantMigrationService;
        _tenantInfoService = tenantInfoService;
        _maintenanceService = maintenanceService;
        _serviceUtilities = serviceUtilities;
    }

    /// <summary>
    /// For a migration to be started the destination tenant should not exist and the source tenant should exist.
    /// Also the tenant should not be in maintenance mode.
    /// </summary>
    public async Task<OperationResult> ValidatePreMaintenanceRequestAsync(Guid tenantId, TenantMigrationRole role, TenantMigrationDataMoveRequest request)
    {
        // Passing false lets this check pass when the tenant has no active migration yet, as when
        // a migration is being started. An existing active migration must still carry this
        // correlation id and role.
        var migrationValidationResult = await ValidateMigrationRecordAsync(request.MigrationCorrelationId, tenantId, role, false);

        if (!migrationValidationResult.Success)
        {
            return migrationValidationResult;
        }

        // Any role other than Source falls to the default arm and is treated as the destination
        // tenant. That tenant must not exist yet, not even soft-deleted.
        var tenantValidationResult = role switch
        {
            TenantMigrationRole.Source => await ValidateSourceTenantAsync(tenantId),
            _ => await ValidateDestinationTenantShouldNotExistAsync(tenantId)
        };

        if (!tenantValidationResult.Success)
        {
            return tenantValidationResult;
        }

        // Runs only after the record and tenant checks pass, so a tenant in maintenance mode is
        // reported only when nothing else failed.
        var maintenanceRes = await ValidateTenantMaintenanceStatusAsync(tenantId);

        return maintenanceRes;
    }

    /// <summary>
    /// During the maintenance stage, the destination tenant should exist. The source tenant should also exist.
    /// </summary>
    public async Task<OperationResult> ValidateMaintenanceRequestAsync(Guid tenantId, TenantMigrationRole role, TenantMigrationRequest request)
    {
        // The callback URL is checked first because it needs no service calls, so a bad URL fails
        // before any lookup.
        var callbackUrlValidationResult = ValidateCallbackUrl(request.CallbackUrl);
        if (!callbackUrlValidationResult.Success)
        {
            return callbackUrlValidationResult;
        }

        // Uses the default migrationShouldExist of true: in this phase the tenant must already
        // have an active migration with a matching correlation id and role.
        var migrationValidationResult = await ValidateMigrationRecordAsync(request.MigrationCorrelationId, tenantId, role);

        if (!migrationValidationResult.Success)
        {
            return migrationValidationResult;
        }

        // Unlike the pre-maintenance phase, a non-Source role now requires the destination tenant
        // to exist, soft-deleted ones included. This phase has no maintenance-mode check.
        var tenantValidationResult = role switch
        {
            TenantMigrationRole.Source => await ValidateSourceTenantAsync(tenantId),
            _ => await ValidateDestinationTenantShouldExistAsync(tenantId)
        };

        return tenantValidationResult;
    }

    /// <summary>
    /// Traced outcomes: with no active migration, the result is success when migrationShouldExist
    /// is false and NoActiveTenantMigration otherwise. An active migration with correlation id "A"
    /// fails a request for "B" with AlreadyInProgress. It fails a request for "A" with a different
    /// role with AlreadyInProgressWithDifferentRole. The id comparison is exact, case-sensitive
    /// string equality.
    /// </summary>
    private async Task<OperationResult> ValidateMigrationRecordAsync(string migrationCorrelationId, Guid tenantId, TenantMigrationRole role, bool migrationShouldExist = true)
    {
        var migration = await _tenantMigrationService.GetTenantActiveMigrationAsync(tenantId);

        if (migration == null)
        {
            return migrationShouldExist
                ? OperationResult.Failure(ErrorCodes.TenantMigrations_NoActiveTenantMigration)
                : OperationResult.Successful();
        }

        if (migration.MigrationCorrelationId != migrationCorrelationId)
        {
            return OperationResult.Failure(ErrorCodes.TenantMigrations_TenantMigrationAlreadyInProgress);
        }

        return migration.Role != role
            ? OperationResult.Failure(ErrorCodes.TenantMigrations_TenantMigrationAlreadyInProgressWithDifferentRole)
            : OperationResult.Successful();
    }

    private async Task<OperationResult> ValidateSourceTenantAsync(Guid tenantId)
    {
        var tenantExists = await _tenantInfoService.CheckTenantExistsAsync(tenantId);

        if (!tenantExists)
        {
            return OperationResult.Failure(ErrorCodes.Validation_Tenant_NotFound);
        }

        return OperationResult.Successful();
    }

    private async Task<OperationResult> ValidateDestinationTenantShouldExistAsync(Guid tenantId)
    {
        // Soft-delete filtering is switched off for this lookup so that a soft-deleted tenant
        // still counts as existing. The using declaration disposes the scope when the method
        // returns.
        using var scope = _serviceUtilities.OperationContextAccessor.SetScoped(ctx => ctx.WithSoftDeleteFilteringDisabled());
        var tenant = await _tenantInfoService.GetByIdAsync(tenantId);

        if (tenant == null)
        {
            return OperationResult.Failure(ErrorCodes.Validation_Tenant_NotFound);
        }

        return OperationResult.Successful();
    }

    private async Task<OperationResult> ValidateDestinationTenantShouldNotExistAsync(Guid tenantId)
    {
        // Uses the same unfiltered lookup, so a soft-deleted destination tenant is found and
        // reported with its own error code instead of passing as absent.
        using var scope = _serviceUtilities.OperationContextAccessor.SetScoped(ctx => ctx.WithSoftDeleteFilteringDisabled());
        var tenant = await _tenantInfoService.GetByIdAsync(tenantId);

        if (tenant == null)
        {
            return OperationResult.Successful();
        }

        return tenant.IsDeleted
            ? OperationResult.Failure(ErrorCodes.TenantMigrations_SoftDeletedTenantAlreadyExistInDestination)
            : OperationResult.Failure(ErrorCodes.TenantMigrations_TenantAlreadyExistInDestination);
    }

    private async Task<OperationResult> ValidateTenantMaintenanceStatusAsync(Guid tenantId)
    {
        var maintenance = await _maintenanceService.GetTenantMaintenanceInfoAsync(tenantId);

        if (maintenance.State.IsInMaintenanceMode())
        {
            return OperationResult.Failure(ErrorCodes.TenantIsInMaintenance);
        }

        return OperationResult.Successful();
    }

    private static OperationResult ValidateCallbackUrl(string callbackUrl)
    {
        // The null-or-whitespace test short-circuits, so IsValidUrl is called only on non-blank
        // strings.
        if (string.IsNullOrWhiteSpace(callbackUrl) || !callbackUrl.IsValidUrl())
        {
            return OperationResult.Failure(ErrorCodes.TenantMigrations_CallbackUrlIsNotAValidUrl);
        }

        return OperationResult.Successful();
    }
}
