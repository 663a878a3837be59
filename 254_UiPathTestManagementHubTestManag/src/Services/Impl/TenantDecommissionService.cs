/*
 * Handles tenant decommissioning: soft delete, hard delete and restore, each recorded as an audit
 * entry through the decommission audit service. DecommissionTenantAsync picks soft or hard delete
 * from the request flag. Soft delete and restore create an InProgress audit, change the tenant
 * through the base service, then mark the audit Completed. Hard delete does not delete in place;
 * it publishes a TenantDecommissionStarted event carrying a new audit's operation id, or returns
 * the id of a still-running one. Update and delete hooks keep the in-memory "tenant exists" cache
 * entry in step with the tenant's deleted state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true, null)]
public class TenantDecommissionService : BaseEntityWithIdService<TestManagementDbContext, TenantEntity, TenantDto>, ITenantDecommissionService
{
	/// <summary>
	/// Cache entries set in OnAfterUpdate expire after one minute without access, but never live
	/// more than five minutes after being set.
	/// </summary>
	private readonly TimeSpan _slidingExpiration = TimeSpan.FromMinutes(1.0);

	private readonly TimeSpan _absoluteExpiration = TimeSpan.FromMinutes(5.0);

	private readonly IMemoryCache _cache;

	private readonly ITenantService _tenantService;

	private readonly ILogger<TenantDecommissionService> _logger;

	private readonly ITenantDecommissionAuditService _tenantDecommissionAuditService;

	private readonly TenantDecommissionConfiguration _tenantDecommissionConfiguration;

	public TenantDecommissionService(IMemoryCache cache, ITenantService tenantService, ITenantDecommissionAuditService tenantDecommissionAuditService, ILogger<TenantDecommissionService> logger, IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<TenantDecommissionService> serviceUtilities, IOptions<TenantDecommissionConfiguration> configOptions)
		: base(dbContextProvider, serviceUtilities)
	{
		_cache = cache;
		_logger = logger;
		_tenantService = tenantService;
		_tenantDecommissionAuditService = tenantDecommissionAuditService;
		_tenantDecommissionConfiguration = configOptions.Value;
	}

	public async Task<TenantDecommissionResponseDto> DecommissionTenantAsync(DecommissionTenant decommissionTenant)
	{
		// The whole request is serialized into the log, including callback URL and deletion time.
		_logger.LogInformation("Decommission Tenant Request received, RequestDetails: {requestDetails}", JsonConvert.SerializeObject(decommissionTenant));
		// The IsHardDelete flag alone selects the path; both paths return a response built from
		// the same default shape.
		return decommissionTenant.IsHardDelete ? (await DecommissionTenantHardDeleteAsync(decommissionTenant)) : (await DecommissionTenantSoftDeleteAsync(decommissionTenant));
	}

	public async Task<TenantRestoreResponseDto> RestoreTenantAsync(RestoreTenant restoreTenant)
	{
		Guid tenantId = restoreTenant.TenantId;
		_logger.LogInformation("Restore Tenant Request {tenantId}", tenantId);
		TenantRestoreResponseDto tenantRestoreResponse = TenantRestoreResponseDto.GetDefaultResponse(restoreTenant.OrganizationId, tenantId, restoreTenant.Status);
		// Soft-delete filtering is disabled only inside this scope, so a soft-deleted tenant can
		// still be found by the membership check and GetByIdAsync.
		using (_operationContextAccessor.SetScoped(delegate(OperationContext op)
		{
			op.WithSoftDeleteFilteringDisabled();
		}))
		{
			// Throws TenantDecommissionException before any audit or update work when the tenant
			// does not belong to the organization.
			await ValidateTenantOrganizationMembershipAsync(tenantId, restoreTenant.OrganizationId);
			// Built before the deleted-state check, but only persisted when the tenant is actually
			// soft deleted.
			TenantDecommissionAuditDto tenantDecommissionAudit = GetDefaultTenantDecommissionAuditDto(restoreTenant, tenantId, restoreTenant.OrganizationId, restoreTenant.CallbackUrl);
			TenantDto tenantDto = await _tenantService.GetByIdAsync(tenantId);
			AddTenantContext(tenantDto);
			if (await _tenantService.IsTenantSoftDeletedAsync(tenantId))
			{
				// Clears the deletion flag and metadata on the DTO, which is then mapped to an
				// UpdateTenant command below.
				RestoreTenantDto(tenantDto);
				// The audit is created before the update so its OperationId can be returned even
				// if the following steps throw; in that case the audit stays InProgress.
				TenantDecommissionAuditDto createdAuditLog = await _tenantDecommissionAuditService.CreateAsync(_mapper.Map<CreateTenantDecommissionAudit>(tenantDecommissionAudit));
				tenantRestoreResponse.OperationId = createdAuditLog.OperationId;
				await UpdateEntityAsync(Map<UpdateTenant>(tenantDto), tenantId);
				await _tenantDecommissionAuditService.UpdateAsync(new UpdateTenantDecommissionAudit
				{
					Id = createdAuditLog.Id,
					OperationEnd = DateTime.UtcNow,
					OperationStatus = TenantDecommissionOperationStatus.Completed,
					CorrelationId = createdAuditLog.OperationId
				});
			}
			else
			{
				// A tenant that is not soft deleted is not an error to the caller: the default
				// response is returned without an operation id from an audit.
				_logger.LogError("Tenant is already restored.");
			}
		}
		return tenantRestoreResponse;
	}

	protected override Task OnAfterDelete(TenantEntity entity, ICommand command)
	{
		// Dropping the cached "exists" entry makes the next lookup go back to the store instead of
		// reporting a removed tenant as present.
		string tenantExistsCacheKey = TenantService.GetTenantExistsCacheKey(entity.Id);
		_cache.Remove(tenantExistsCacheKey);
		return Task.CompletedTask;
	}

	protected override Task OnAfterUpdate(TenantEntity entity, ICommand command)
	{
		// Only a tenant left not deleted (for example after a restore) is re-cached as existing; a
		// deleted one keeps whatever entry it had.
		if (!entity.IsDeleted)
		{
			string tenantExistsCacheKey = TenantService.GetTenantExistsCacheKey(entity.Id);
			_cache.Remove(tenantExistsCacheKey);
			// Remove then Set replaces the entry together with its expiration options.
			_cache.Set(tenantExistsCacheKey, value: true, new MemoryCacheEntryOptions
			{
				SlidingExpiration = _slidingExpiration,
				AbsoluteExpirationRelativeToNow = _absoluteExpiration
			});
		}
		return Task.CompletedTask;
	}

	private async Task<TenantDecommissionResponseDto> DecommissionTenantSoftDeleteAsync(DecommissionTenant decommissionTenant)
	{
		TenantDecommissionResponseDto tenantDecommissionResponse = TenantDecommissionResponseDto.GetDefaultResponse(decommissionTenant.OrganizationId, decommissionTenant.TenantId, decommissionTenant.IsHardDelete);
		TenantDecommissionAuditDto tenantDecommissionAuditDto = GetDefaultTenantDecommissionAuditDto(decommissionTenant, decommissionTenant.TenantId, decommissionTenant.OrganizationId, decommissionTenant.CallbackUrl, decommissionTenant.DeletionTime);
		// A tenant outside the organization yields the default response with no audit written and
		// nothing deleted.
		if (!(await _tenantService.IsTenantPartOfAccountAsync(decommissionTenant.TenantId, decommissionTenant.OrganizationId)))
		{
			return tenantDecommissionResponse;
		}
		TenantDto tenantDto = await _tenantService.GetByIdAsync(decommissionTenant.TenantId);
		AddTenantContext(tenantDto);
		TenantDecommissionAuditDto createdAuditLog = await _tenantDecommissionAuditService.CreateAsync(_mapper.Map<CreateTenantDecommissionAudit>(tenantDecommissionAuditDto));
		// Runs between creating the audit and marking it Completed; an exception here leaves the
		// audit InProgress because nothing catches it.
		await DeleteEntityAsync(decommissionTenant, decommissionTenant.TenantId);
		await _tenantDecommissionAuditService.UpdateAsync(new UpdateTenantDecommissionAudit
		{
			Id = createdAuditLog.Id,
			OperationEnd = DateTime.UtcNow,
			OperationStatus = TenantDecommissionOperationStatus.Completed,
			CorrelationId = createdAuditLog.OperationId
		});
		tenantDecommissionResponse.OperationId = createdAuditLog.OperationId;
		return tenantDecommissionResponse;
	}

	private async Task<TenantDecommissionResponseDto> DecommissionTenantHardDeleteAsync(DecommissionTenant decommissionTenant)
	{
		TenantDecommissionResponseDto tenantDecommissionResponse = TenantDecommissionResponseDto.GetDefaultResponse(decommissionTenant.OrganizationId, decommissionTenant.TenantId, decommissionTenant.IsHardDelete);
		TenantDecommissionAuditDto tenantDecommissionAudit = GetDefaultTenantDecommissionAuditDto(decommissionTenant, decommissionTenant.TenantId, decommissionTenant.OrganizationId, decommissionTenant.CallbackUrl, decommissionTenant.DeletionTime);
		TenantDto tenantDto;
		// Filtering is disabled so a soft-deleted tenant is visible; hard delete requires that
		// state.
		using (_operationContextAccessor.SetScoped(delegate(OperationContext oc)
		{
			oc.WithSoftDeleteFilteringDisabled();
		}))
		{
			tenantDto = await _tenantService.GetByIdAsync(decommissionTenant.TenantId);
			// A tenant that cannot be found even with filtering off is reported as already
			// "Deleted", which makes repeated hard-delete calls return successfully.
			if (tenantDto == null)
			{
				tenantDecommissionResponse.Status = "Deleted";
				return tenantDecommissionResponse;
			}
			// Hard delete is only allowed after a soft delete; a live tenant raises
			// TENANT_HARD_DELETE_FAILED_WHEN_TENANT_NOT_DELETED.
			if (!tenantDto.IsDeleted)
			{
				throw new CustomInvalidOperationException(ApplicationErrorCode.TENANT_HARD_DELETE_FAILED_WHEN_TENANT_NOT_DELETED, "Cannot hard delete a tenant which is not soft deleted.");
			}
		}
		AddTenantContext(tenantDto);
		// Looks up earlier audits with the same tenant, organization, InProgress status and
		// HardDelete type, to detect an operation that may still be running.
		TenantDecommissionAuditRequestModelDto requestModel = new TenantDecommissionAuditRequestModelDto
		{
			TenantId = tenantDto.Id,
			OrganizationId = tenantDto.AccountId,
			OperationStatus = tenantDecommissionAudit.OperationStatus,
			OperationType = tenantDecommissionAudit.OperationType
		};
		IEnumerable<TenantDecommissionAuditDto> auditLogs = await _tenantDecommissionAuditService.GetAsync(requestModel);
		IEnumerable<TenantDecommissionAuditDto> existingAuditLogs = auditLogs;
		bool hasNoAuditLogs;
		// A null result leaves hasNoAuditLogs false, so the decision falls to the Any check on the
		// logs themselves.
		if (existingAuditLogs != null)
		{
			hasNoAuditLogs = existingAuditLogs.Any() == false;
		}
		else
		{
			hasNoAuditLogs = false;
		}
		Guid operationId;
		// An audit counts as running while now is within start duration plus timeout of its start.
		// With 60 and 300 seconds, an audit started 200 seconds ago is running (start + 360 s is
		// still ahead), but one started 400 seconds ago is not, so a new operation begins.
		if (hasNoAuditLogs || !auditLogs.Any((TenantDecommissionAuditDto log) => log.OperationStart.AddSeconds(_tenantDecommissionConfiguration.TaskHandlerStartDurationInSeconds + _tenantDecommissionConfiguration.TaskHandlerTimeoutInSeconds) >= DateTime.UtcNow))
		{
			TenantDecommissionAuditDto createdAuditLog = await _tenantDecommissionAuditService.CreateAsync(_mapper.Map<CreateTenantDecommissionAudit>(tenantDecommissionAudit));
			operationId = createdAuditLog.OperationId;
			// The event carries the new audit's OperationId, so whatever handles it can report
			// against the same audit entry.
			await _simpleServiceBus.Publish<TenantDecommissionStarted>(new TenantDecommissionStarted
			{
				CallbackUrl = decommissionTenant.CallbackUrl,
				DeletionTime = decommissionTenant.DeletionTime,
				TenantId = tenantDto.Id,
				OperationType = tenantDecommissionAudit.OperationType,
				OrganizationId = decommissionTenant.OrganizationId,
				OperationStatus = tenantDecommissionAudit.OperationStatus,
				OperationId = createdAuditLog.OperationId
			});
		}
		else
		{
			// Applies the same window as above, and returns the most recently started running
			// operation instead of starting a duplicate.
			TenantDecommissionAuditDto latestAuditLog = (from log in auditLogs
				where log.OperationStart.AddSeconds(_tenantDecommissionConfiguration.TaskHandlerStartDurationInSeconds + _tenantDecommissionConfiguration.TaskHandlerTimeoutInSeconds) >= DateTime.UtcNow
				orderby log.OperationStart descending
				select log).First();
			operationId = latestAuditLog.OperationId;
		}
		tenantDecommissionResponse.OperationId = operationId;
		return tenantDecommissionResponse;
	}

	private async Task ValidateTenantOrganizationMembershipAsync(Guid tenantId, Guid organizationId)
	{
		bool isTenantPartOfAccount = await _tenantService.IsTenantPartOfAccountAsync(tenantId, organizationId);
		if (!isTenantPartOfAccount)
		{
			_logger.LogError("Unable to restore Tenant.");
			throw new TenantDecommissionException(ApplicationErrorCode.VALIDATION_ERROR_FAILED_ON_RESTORE, ErrorCodes.NotFound_Tenant_Or_Tenant_Not_Part_Of_Organization);
		}
	}

	/// <summary>
	/// Every audit starts InProgress with a fresh OperationId and the current UTC time;
	/// deletionTime is only supplied by the decommission paths.
	/// </summary>
	private static TenantDecommissionAuditDto GetDefaultTenantDecommissionAuditDto(CommandBase command, Guid tenantId, Guid organizationId, string callbackUrl, DateTime? deletionTime = null)
	{
		TenantDecommissionAuditDto tenantDecommissionAudit = new TenantDecommissionAuditDto
		{
			OperationId = Guid.NewGuid(),
			TenantId = tenantId,
			OperationStatus = TenantDecommissionOperationStatus.InProgress,
			OperationStart = DateTime.UtcNow,
			OrganizationId = organizationId,
			CallbackUrl = callbackUrl,
			DeletionTime = deletionTime
		};
		// The operation type comes from the command's runtime type; a command of any other type
		// leaves OperationType at its default.
		if (command is DecommissionTenant decommissionTenant)
		{
			tenantDecommissionAudit.OperationType = (decommissionTenant.IsHardDelete ? TenantDecommissionOperationType.HardDelete : TenantDecommissionOperationType.SoftDelete);
		}
		else if (command is RestoreTenant)
		{
			tenantDecommissionAudit.OperationType = TenantDecommissionOperationType.Restore;
		}
		return tenantDecommissionAudit;
	}

	/// <summary>
	/// Changes only the DTO in memory; nothing is persisted until the caller sends the mapped
	/// update.
	/// </summary>
	private void RestoreTenantDto(TenantDto tenantDto)
	{
		tenantDto.IsDeleted = false;
		tenantDto.Deleted = null;
		tenantDto.DeletedBy = null;
	}

	private void AddTenantContext(TenantDto tenantDto)
	{
		// Null-conditional access means a null tenant sets tenant and account context to nulls
		// instead of throwing.
		base._operationContextAccessor.OperationContext.WithTenant(tenantDto?.Id, tenantDto?.TenantName).WithAccount(tenantDto?.AccountId, tenantDto?.AccountName);
	}
}
