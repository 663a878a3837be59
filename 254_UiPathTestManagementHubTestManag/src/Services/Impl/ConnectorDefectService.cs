/*
 * Reads, writes and deletes connector defect rows in the test management database and returns them
 * as DTOs. Lookups and deletes match on the DefectId column, while updates go by the DTO's own Id.
 * Create and update go through base-class helpers. Each delete opens its own transactional unit of
 * work and commits it with CompleteAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(isTransactional: true)]
public class ConnectorDefectService : BaseEntityWithIdService<TestManagementDbContext, ConnectorDefectEntity, ConnectorDefectDto>
{
    public ConnectorDefectService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<ConnectorDefectService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_ConnectorDefect;

    public async Task<ConnectorDefectDto> CreateAsync(CreateConnectorDefect createDefect)
    {
        var entity = await CreateEntityAsync(createDefect);
        return MapToDto(entity);
    }

    public async Task<ConnectorDefectDto> GetByDefectIdAsync(Guid defectId, bool throwNotFound = true)
    {
        var entity = await GetQueryable().FirstOrDefaultAsync(x => x.DefectId == defectId, CancellationToken);
        // When throwNotFound is false, a missing row is not an error and the null entity goes on
        // to Map.
        if (entity == null && throwNotFound)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorDefect, new KeyValuePair<string, object>("id", defectId));
        }

        return Map<ConnectorDefectDto>(entity);
    }

    public async Task<IEnumerable<ConnectorDefectDto>> GetAllByDefectIdsAsync(IEnumerable<Guid> defectIds)
    {
        // EF Core turns Contains over the id collection into an IN filter, so an empty collection
        // matches no rows.
        var entities = await GetQueryable().Where(x => defectIds.Contains(x.DefectId)).ToListAsync(_operationContextAccessor.CancellationToken);
        return Map<IEnumerable<ConnectorDefectDto>>(entities);
    }

    public async Task DeleteByDefectIdAsync(Guid defectId)
    {
        using var uow = CreateTransactionUow();
        // This query has not run yet. RemoveRange enumerates it, loads every row with this
        // DefectId, not just the first, and marks each one Deleted.
        var entitiesToDelete = GetQueryable().Where(x => x.DefectId == defectId);
        GetEntitySet().RemoveRange(entitiesToDelete);
        // The removals are written only when this commit runs. Without it, nothing leaves the
        // change tracker.
        await uow.CompleteAsync(CancellationToken);
    }

    public async Task BulkDeleteByDefectIdsAsync(IEnumerable<Guid> defectIds)
    {
        using var uow = CreateTransactionUow();
        var entitiesToDelete = GetQueryable().Where(x => defectIds.Contains(x.DefectId));
        GetEntitySet().RemoveRange(entitiesToDelete);
        await uow.CompleteAsync(CancellationToken);
    }

    public async Task<ConnectorDefectDto> UpdateAsync(UpdateConnectorDefect update)
    {
        var entity = await UpdateEntityAsync(update, update.Id, false);
        return MapToDto(entity);
    }
}
