/*
 * Creates, updates and queries audit records of tenant decommission operations. Create and update
 * pass the command to the base service's entity methods and map the saved entity back to a DTO. A
 * query first collects one equality filter for each field the request supplies. It then applies
 * every filter to the base queryable inside a retry wrapper and maps the matches to DTOs.
 */
using System.Linq.Expressions;
using AutoMapper;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class TenantDecommissionAuditService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<TenantDecommissionAuditService> serviceUtilities) : BaseEntityWithIdService<TestManagementDbContext, TenantDecommissionAuditEntity, TenantDecommissionAuditDto>(dbContextProvider, serviceUtilities), ITenantDecommissionAuditService
{

    public async Task<TenantDecommissionAuditDto> CreateAsync(CreateTenantDecommissionAudit tenantDecommissionAudit)
    {
        var tenantDecommissionAuditEntity = await CreateEntityAsync(tenantDecommissionAudit);
        return MapToDto(tenantDecommissionAuditEntity);
    }

    public Task<IEnumerable<TenantDecommissionAuditDto>> GetAsync(TenantDecommissionAuditRequestModelDto requestDto)
    {
        // Only assigned inside the retried block, so whatever that block last stored, or null if
        // it never stored anything, is what gets returned.
        IEnumerable<TenantDecommissionAuditDto>? auditLogs = null;
        // Each condition is applied by its own Where call, so all supplied filters must match
        // together. With no filters supplied, every row from GetQueryable is returned.
        var conditions = new List<Expression<Func<TenantDecommissionAuditEntity, bool>>>();
        AddTenantIdFilter(requestDto, conditions);
        AddOrganizationIdFilter(requestDto, conditions);
        AddOperationIdFilter(requestDto, conditions);
        AddOperationStatusFilter(requestDto, conditions);
        AddOperationTypeFilter(requestDto, conditions);
        Retry.IfThrows(() =>
        {
            // The query is rebuilt from GetQueryable on every attempt, so a retry starts from an
            // unfiltered source rather than stacking filters twice.
            var query = GetQueryable();
            foreach (var condition in conditions)
            {
                query = query.Where(condition);
            }

            // Mapping to an enumerable of DTOs enumerates the query, so the database read happens
            // here, inside the retried block.
            auditLogs = _mapper.Map<IEnumerable<TenantDecommissionAuditDto>>(query);
        }, _logger);

        // All work above is synchronous; the result is only wrapped in an already-completed task
        // to fit the async signature.
        return Task.FromResult(auditLogs);
    }

    public async Task<TenantDecommissionAuditDto> UpdateAsync(UpdateTenantDecommissionAudit tenantDecommissionAudit)
    {
        // The entity to update is located by the Id carried in the update command itself.
        var tenantDecommissionAuditEntity = await UpdateEntityAsync(tenantDecommissionAudit, tenantDecommissionAudit.Id);
        return MapToDto(tenantDecommissionAuditEntity);
    }

    private static void AddOrganizationIdFilter(TenantDecommissionAuditRequestModelDto request,
        List<Expression<Func<TenantDecommissionAuditEntity, bool>>> conditions)
    {
        // A missing OrganizationId adds no filter at all rather than matching rows with no
        // organization.
        if (request.OrganizationId.HasValue)
        {
            Expression<Func<TenantDecommissionAuditEntity, bool>> condition = audit => audit.OrganizationId == request.OrganizationId.Value;
            conditions.Add(condition);
        }
    }

    private static void AddTenantIdFilter(TenantDecommissionAuditRequestModelDto request,
        List<Expression<Func<TenantDecommissionAuditEntity, bool>>> conditions)
    {
        if (request.TenantId.HasValue)
        {
            Expression<Func<TenantDecommissionAuditEntity, bool>> condition = audit => audit.TenantId == request.TenantId.Value;
            conditions.Add(condition);
        }
    }

    private static void AddOperationIdFilter(TenantDecommissionAuditRequestModelDto request,
        List<Expression<Func<TenantDecommissionAuditEntity, bool>>> conditions)
    {
        if (request.OperationId.HasValue)
        {
            Expression<Func<TenantDecommissionAuditEntity, bool>> condition = audit => audit.OperationId == request.OperationId.Value;
            conditions.Add(condition);
        }
    }

    private static void AddOperationStatusFilter(TenantDecommissionAuditRequestModelDto request,
        List<Expression<Func<TenantDecommissionAuditEntity, bool>>> conditions)
    {
        if (request.OperationStatus.HasValue)
        {
            // Both sides are cast to int, so the entity's status and the request's status are
            // compared by underlying number; for example, values 2 and 2 match even if the two
            // enum types differ.
            Expression<Func<TenantDecommissionAuditEntity, bool>> condition = audit => (int)audit.OperationStatus == (int)request.OperationStatus.Value;
            conditions.Add(condition);
        }
    }

    private static void AddOperationTypeFilter(TenantDecommissionAuditRequestModelDto request,
        List<Expression<Func<TenantDecommissionAuditEntity, bool>>> conditions)
    {
        if (request.OperationType.HasValue)
        {
            // Same numeric comparison as the status filter, applied to the operation type.
            Expression<Func<TenantDecommissionAuditEntity, bool>> condition = audit => (int)audit.OperationType == (int)request.OperationType.Value;
            conditions.Add(condition);
        }
    }

}
