/*
 * Deletes, lists and bulk-creates object labels, wrapping each write in a transactional unit of
 * work and publishing ObjectLabelCreated or ObjectLabelDeleted messages only after the changes are
 * saved. Bulk creation maps each CreateObjectLabel command to a tenant-stamped entity, runs
 * OnBeforeCreate on all of them, adds them with a single SaveChanges, then runs OnAfterCreate to
 * publish. Bulk deletes build a filtered query and pass it to DeleteEntitiesInternal, which builds
 * the events from the rows before removing them. The paged listing returns the distinct label
 * names of one project and object type, optionally narrowed by a name prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class ObjectLabelService : BaseEntityWithIdService<
    TestManagementDbContext,
    ObjectLabelEntity,
    ObjectLabelDto>,
    IObjectLabelService,
    IObjectLabelSharedService
{
    /// <summary>
    /// Removes the one label matching both object id and name; when none matches, nothing is
    /// removed, published or tracked, but the unit of work is still completed.
    /// </summary>
    public async Task DeleteAsync(DeleteObjectLabel command)
    {
        using var uow = CreateTransactionUow();
        var entity = await GetQueryable().FirstOrDefaultAsync(
            s => s.ObjectId == command.ObjectId
                 && s.Name == command.Label,
            CancellationToken);

        if (entity != null)
        {
            GetEntitySet().Remove(entity);
            await uow.SaveChangesAsync(CancellationToken);
            var deletedEvent = _mapper.Map<ObjectLabelDeleted>(command);
            // The event mapped from the command has no row id, so it is copied from the loaded
            // entity.
            deletedEvent.Id = entity.Id;
            await _simpleServiceBus.Publish<ObjectLabelDeleted>(deletedEvent);
            await TrackObjectModification(entity.ObjectType, entity.ObjectId);
        }


        await uow.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// Unlike DeleteByObjectIdsAsync, this filter keeps system labels in the set, so every label of
    /// the object is deleted.
    /// </summary>
    public async Task DeleteAllByObjectIdAsync(Guid objectId, Guid correlationId)
    {
        // The query is deferred and only runs inside DeleteEntitiesInternal, within the unit of
        // work opened below.
        var toDelete = GetQueryable().Where(elem => elem.ObjectId == objectId);

        using var uow = CreateTransactionUow();
        await DeleteEntitiesInternal(toDelete, uow, correlationId);

        await uow.CompleteAsync(CancellationToken);
    }

    public async Task<PagingModel<string>> GetAllLabelsFiltered(ObjectLabelsRequestModel requestModel)
    {
        // Distinct comes before OrderBy so sorting and paging work on unique names; a label used
        // by many objects appears once.
        IQueryable<string> labels = GetQueryable()
            .Where(elem => elem.ProjectId == requestModel.ProjectId && elem.ObjectType == requestModel.ObjectType)
            .Select(y => y.Name)
            .Distinct()
            .OrderBy(labelName => labelName);

        if (!string.IsNullOrWhiteSpace(requestModel.Search))
        {
            // Prefix match: a search of "sm" keeps "smoke" but not "big-smoke".
            labels = labels.Where(name => name.StartsWith(requestModel.Search));
        }

        return await PagingModel<string>.PagingSkipTakeAsync(_mapper, labels, (requestModel.Top), (requestModel.Skip), CancellationToken);
    }

    #region BulkOperations

    /// <summary>
    /// Appends one create command per label for a single object id, copying object type, project,
    /// system flag and correlation id from the bulk command.
    /// </summary>
    private void AddToCreateLabelCollection(BulkAddLabels command, IEnumerable<string> labelsToCreate, Guid objectId, List<CreateObjectLabel> labelsToCreateList)
    {
        foreach (var label in labelsToCreate)
        {
            labelsToCreateList.Add(GetCreateObjectLabelObject(label, objectId, command.ObjectType, command.ProjectId, command.SystemLabel, command.CorrelationId));
        }
    }

    /// <summary>
    /// Pass unitOfWorkAvailable as true only when an open unit of work already surrounds the call
    /// and will be completed elsewhere; otherwise this method opens and completes its own.
    /// </summary>
    private async Task CreateAllAsync(IEnumerable<CreateObjectLabel> bulkCreate, bool unitOfWorkAvailable = false)
    {
        // ToList is needed because the list is enumerated several times later; a lazy Select would
        // build fresh entities on each pass, so the entities named in OnBeforeCreate would not be
        // the ones added.
        var commandAndEntityList = bulkCreate.Select(command =>
        {
            var entity = _mapper.Map<CreateObjectLabel, ObjectLabelEntity>(command, new ObjectLabelEntity());
            entity.WithTenantId(_operationContextAccessor)
                .AsInserted(_operationContextAccessor);
            return (command, entity);
        }).ToList();

        if (unitOfWorkAvailable)
        {
            await CreateAllAsyncInternal(commandAndEntityList);
        }
        else
        {

            using var uow = CreateTransactionUow();
            await CreateAllAsyncInternal(commandAndEntityList);
            await uow.CompleteAsync(CancellationToken);
        }
    }

    private async Task CreateAllAsyncInternal(IEnumerable<(CreateObjectLabel command, ObjectLabelEntity entity)> commandAndEntityList)
    {
        // OnBeforeCreate copies each command's Label into the entity's Name, so it must finish
        // before the entities are added.
        await Task.WhenAll(commandAndEntityList.Select(elem => OnBeforeCreate(elem.entity, elem.command)));
        var dbContext = GetDbContext();

        try
        {
            _logger.LogDebug($"Creating entities {nameof(ObjectLabelEntity)} from {commandAndEntityList}");
            dbContext.Set<ObjectLabelEntity>().AddRange(commandAndEntityList.Select(elem => elem.entity));

            await dbContext.SaveChangesAsync(CancellationToken);
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException())
        {
            throw new CustomDuplicateUniqueConstraintException(ErrorCodes.Generic_ResponseError_DuplicateUniqueConstraintException, ex);
        }

        // Publishing runs only after a successful save, so subscribers never hear of rows that
        // were rolled back.
        await Task.WhenAll(commandAndEntityList.Select(elem => OnAfterCreate(elem.entity, elem.command)));
    }

    private async Task DeleteByObjectIdsAndNamesAsync(List<Guid> objectIds, List<string> labels, Guid correlationId)
    {
        // System labels are excluded, so they survive this bulk removal; a label must match both
        // an object id and a name.
        var objectLabelsToDelete = GetQueryable().Where(elem => objectIds.Contains(elem.ObjectId) && labels.Contains(elem.Name) && !elem.SystemLabel);

        using var uow = CreateTransactionUow();

        await DeleteEntitiesInternal(objectLabelsToDelete, uow, correlationId);

        await uow.CompleteAsync(CancellationToken);
    }
    private async Task DeleteByObjectIdsAsync(List<Guid> objectIds, Guid correlationId)
    {
        var objectLabelsToDelete = GetQueryable().Where(elem => objectIds.Contains(elem.ObjectId) && !elem.SystemLabel);

        using var uow = CreateTransactionUow();

        await DeleteEntitiesInternal(objectLabelsToDelete, uow, correlationId);

        await uow.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// AnyAsync lets an empty query return without saving or publishing anything.
    /// </summary>
    private async Task DeleteEntitiesInternal(IQueryable<ObjectLabelEntity> entitiesToDelete, IUnitOfWork uow, Guid correlationId)
    {
        if (await entitiesToDelete.AnyAsync(CancellationToken))
        {
            // Events are built from the rows before they are removed so they still carry each
            // label's data.
            var events = _mapper.Map<IEnumerable<ObjectLabelDeleted>>(entitiesToDelete);

            GetEntitySet().RemoveRange(entitiesToDelete);

            await uow.SaveChangesAsync(CancellationToken);

            foreach (var @event in events)
            {
                // Each event gets the caller's correlation id, overriding whatever the mapping
                // produced.
                @event.CorrelationId = correlationId;
                await _simpleServiceBus.Publish<ObjectLabelDeleted>(@event);
            }
        }
    }

    private CreateObjectLabel GetCreateObjectLabelObject(string label, Guid objectId, ObjectType objectType, Guid projectId, bool systemLabel, Guid correlationId)
    {
        return new CreateObjectLabel
        {
            Label = label,
            ObjectId = objectId,
            ObjectType = objectType,
            ProjectId = projectId,
            SystemLabel = systemLabel,
            CorrelationId = correlationId
        };
    }

    #endregion BulkOperations

    #region LogicDefaults
    /// <summary>
    /// Expects a CreateObjectLabel; any other command leaves cmd null and the next line throws.
    /// </summary>
    protected override Task OnBeforeCreate(ObjectLabelEntity entity, ICommand command)
    {
        var cmd = command as CreateObjectLabel;
        entity.Name = cmd.Label;
        return base.OnBeforeCreate(entity, command);
    }

    protected override Task OnAfterCreate(ObjectLabelEntity entity, ICommand command)
    {
        return PublishFromAsync<ObjectLabelCreated>(command);
    }

    /// <summary>
    /// The deleted event takes its id from the entity and its correlation id from the command.
    /// </summary>
    protected override Task OnAfterDelete(ObjectLabelEntity entity, ICommand command)
    {
        return PublishFromAsync<ObjectLabelDeleted>(command, e =>
        {
            e.Id = entity.Id;
            e.CorrelationId = command.CorrelationId;
        });
    }
    #endregion LogicDefaults

    #region Validations

    /// <summary>
    /// Checks run in order project, objects, labels, so a project failure surfaces before object or
    /// label checks run.
    /// </summary>
    private void ValidateCommand(BulkAddLabels command)
    {
        ValidateProject(command);
        ValidateObjects(command);
        ValidateLabels(command);
    }

    #endregion Validations
}
