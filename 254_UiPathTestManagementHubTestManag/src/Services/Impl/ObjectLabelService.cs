/*
 * Reads and writes labels attached to project objects, stored as ObjectLabelEntity rows keyed by
 * object, project, object type and name. Reads filter the base service's queryable and return
 * distinct names, mapped DTOs or a page of DTOs. Writes skip names an object already carries,
 * create the remaining rows through the base service, and then call TrackObjectModification for
 * the objects involved. Bulk add groups the stored rows per object in memory. When
 * RemoveOtherLabels is set, it also deletes labels outside the requested set inside the same
 * transaction unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Notification.Abstractions;
using UiPath.TestManagementHub.Platform.Abstractions;
using UiPath.TestManagementHub.Search.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true)]
public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>, IObjectLabelService, IObjectLabelSharedService
{
    private readonly ApplicationConfiguration _applicationConfiguration;

    public ObjectLabelService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<ObjectLabelService> serviceUtilities,
        IOptions<ApplicationConfiguration> applicationConfiguration)
        : base(dbContextProvider, serviceUtilities)
    {
        // Fails fast on a null options wrapper; reading Value below would otherwise throw a
        // NullReferenceException.
        if (applicationConfiguration == null)
            throw new ArgumentNullException(nameof(applicationConfiguration));
        _applicationConfiguration = applicationConfiguration.Value;
    }

    /// <summary>
    /// Returns the distinct non-system label names of a project. A null, empty or whitespace token
    /// applies no name filter; otherwise names must start with the token.
    /// </summary>
    public async Task<IList<string>> GetFilteredAsync(Guid projectId, string searchToken)
    {
        var labels = GetQueryable().Where(e => e.ProjectId == projectId && !e.SystemLabel);
        if (!string.IsNullOrWhiteSpace(searchToken))
            labels = labels.Where(ol => ol.Name.StartsWith(searchToken));

        // Distinct collapses a name used on several objects into one entry, e.g. "smoke" on three
        // test cases yields a single "smoke".
        var result = await labels.Select(y => y.Name).Distinct().ToListAsync(CancellationToken);

        return result;
    }

    /// <summary>
    /// Unlike the overload above, this one includes system labels. It also filters by object type,
    /// applies OrderBy only when given, and hands Top and Skip to PagingSkipTakeAsync.
    /// </summary>
    public async Task<PagingModel<ObjectLabelDto>> GetFilteredAsync(ObjectLabelsRequestModel requestModel)
    {
        var labelEntities = GetQueryable()
            .Where(elem => elem.ProjectId == requestModel.ProjectId &&
                           elem.ObjectType == requestModel.ObjectType).Distinct();

        if (!requestModel.Search.IsNullOrWhiteSpace())
        {
            labelEntities = labelEntities.Where(label => label.Name.StartsWith(requestModel.Search));
        }

        if (!requestModel.OrderBy.IsNullOrWhiteSpace())
        {
            labelEntities = labelEntities.Sort(requestModel.OrderBy);
        }

        return await PagingModel<ObjectLabelDto>.PagingSkipTakeAsync(_mapper, labelEntities, requestModel.Top, requestModel.Skip, CancellationToken);
    }
    
    public async Task<IEnumerable<ObjectLabelDto>> GetLabelsByObjectIdAsync(Guid objectId)
    {
        // Distinct here compares whole entity rows, not just names.
        var result = GetQueryable().Where(e => e.ObjectId == objectId).Distinct();
        return await _mapper.ProjectTo<ObjectLabelDto>(result).ToListAsync(CancellationToken);
    }

    public async Task<IEnumerable<string>> GetLabelsByObjectIdsAsync(IEnumerable<Guid> objectIds, string searchToken)
    {
        // A null or empty id list returns null rather than an empty sequence, so callers must
        // check for null.
        if (objectIds == null || !objectIds.Any())
        {
            return null;
        }

        var labels = GetQueryable()
            .Where(entity => objectIds.Contains(entity.ObjectId) && !entity.SystemLabel);
        if (!string.IsNullOrWhiteSpace(searchToken))
        {
            labels = labels.Where(ol => ol.Name.StartsWith(searchToken));
        }

        // Names are deduplicated and then sorted alphabetically within the query.
        return await labels.Select(entity => entity.Name).Distinct().OrderBy(label => label).ToListAsync(CancellationToken);
    }

    public async Task<ObjectLabelDto> GetLabelByObjectIdAndName(Guid objectId, Guid projectId, string name)
    {
        // Matches the name exactly within one project and object; with no match the mapper
        // receives null.
        var result = await GetQueryable().Where(e => e.ProjectId == projectId && e.ObjectId == objectId && e.Name == name).FirstOrDefaultAsync(CancellationToken);

        return _mapper.Map<ObjectLabelDto>(result);
    }

    public Task<ObjectLabelDto> GetByIdAsync(Guid objectLabelId)
    {
        return GetEntityAsDtoByIdAsync(objectLabelId, true);
    }

    public async Task<ObjectLabelDto> CreateAsync(CreateObjectLabel command)
    {
        // Makes creation idempotent: if the object already has a label with this name, that label
        // is returned and nothing is created or tracked.
        var existingEntity = await GetQueryable().FirstOrDefaultAsync(s => s.ObjectId == command.ObjectId && s.Name == command.Label, CancellationToken);
        if (existingEntity != null)
        {
            return MapToDto(existingEntity);
        }

        var entity = await CreateEntityAsync(command);

        // Tracking follows only an actual creation, so a repeated call leaves the object's
        // modification state untouched.
        await TrackObjectModification(command.ObjectType, command.ObjectId);

        return MapToDto(entity);
    }

    /// <summary>
    /// Gives one object the labels it does not carry yet (names compared without case, as in
    /// AddLabelsForObjectIdsAsync), in one transaction, and tracks the object as modified.
    /// </summary>
    public async Task CreateMultipleLabelsForObjectAsync(CreateMultipleObjectLabels command)
    {
        var labelsAlreadyPresent = (await GetQueryable()
                .Where(elem => elem.ObjectId == command.ObjectId && elem.ObjectType == command.ObjectType)
                .Select(elem => elem.Name)
                .ToListAsync(CancellationToken))
            .ToHashSet(StringComparer.InvariantCultureIgnoreCase);

        // HashSet.Add both checks and records each name, so blank names are dropped and a command
        // with "Smoke" and "smoke" creates only the first.
        var toCreate = command.Labels
            .Where(label => !string.IsNullOrWhiteSpace(label) && labelsAlreadyPresent.Add(label))
            .Select(label => GetCreateObjectLabelObject(label, command.ObjectId, command.ObjectType, command.ProjectId, command.SystemLabel, command.CorrelationId))
            .ToList();

        // With nothing new, there is no write and no tracking.
        if (!toCreate.Any())
            return;

        await CreateAllAsync(toCreate);
        await TrackObjectModification(command.ObjectType, command.ObjectId);
    }

    public async Task AddLabelsForObjectIdsAsync(BulkAddLabels command)
    {
        // Sanitizing first means validation sees the cleaned command.
        SanitizeInput(command);
        ValidateCommand(command);

        var objectLabelsInDatabase = GetQueryable()
            .Where(elem => command.ObjectIds.Contains(elem.ObjectId) && elem.ObjectType == command.ObjectType);

        // AsEnumerable loads the matching rows into memory so they can be grouped per object, each
        // object getting a case-insensitive set of its names.
        var labelsByObjectIdInDb = objectLabelsInDatabase.AsEnumerable().GroupBy(objectLabel => objectLabel.ObjectId).ToDictionary(group => group.Key, group => group.Select(item => item.Name).ToHashSet(StringComparer.InvariantCultureIgnoreCase));

        var toCreate = new List<CreateObjectLabel>();
        // Objects with no stored labels of this type receive every requested label. Both sequences
        // are lazy and are evaluated against the dictionary when the loops run.
        var newObjectIds = command.ObjectIds.Where(objectId => !labelsByObjectIdInDb.ContainsKey(objectId));
        var existingObjectIds = command.ObjectIds.Except(newObjectIds);

        // Completely new objects. Add all labels.
        foreach (var objectId in newObjectIds)
        {
            AddToCreateLabelCollection(command, command.Labels, objectId, toCreate);
        }

        // Objects with some or all new labels. Add all new labels.
        foreach (var objectId in existingObjectIds)
        {
            var labelsAlreadyPresent = labelsByObjectIdInDb[objectId];
            // Contains uses the case-insensitive set, so a requested "Smoke" matches a stored
            // "smoke" and is skipped.
            var labelsToCreate = command.Labels.Where(label => !labelsAlreadyPresent.Contains(label));
            AddToCreateLabelCollection(command, labelsToCreate, objectId, toCreate);
        }

        // When every requested label already exists on every object, nothing is deleted or tracked
        // either, unless RemoveOtherLabels is set.
        if (!toCreate.Any() && !command.RemoveOtherLabels)
            return;

        // Delete, create and tracking share this transaction, which commits only when
        // CompleteAsync is reached.
        using var uow = CreateTransactionUow();
        if (command.RemoveOtherLabels)
        {
            // Selects rows of these objects whose name is not in the requested list. For example,
            // with requested {A}, an object holding A and B loses B.
            var toDelete = objectLabelsInDatabase.Where(elem => !command.Labels.Contains(elem.Name));
            await DeleteEntitiesInternal(toDelete, uow, command.CorrelationId);
        }

        await CreateAllAsync(toCreate, true);
        // Every object in the command is tracked, including objects that received no new label.
        foreach (var objectId in command.ObjectIds)
        {
            await TrackObjectModification(command.ObjectType, objectId);
        }

        await uow.CompleteAsync(CancellationToken);
    }

    public async Task RemoveLabelsForObjectIdsAsync(BulkRemoveLabels command)
    {
        SanitizeInput(command);
        ValidateCommand(command);

        // With RemoveAllLabels set, only the object ids are passed on and command.Labels is not
        // used.
        if (command.RemoveAllLabels)
        {
            await DeleteByObjectIdsAsync(command.ObjectIds.ToList(), command.CorrelationId);
        }
        else
        {
            await DeleteByObjectIdsAndNamesAsync(command.ObjectIds.ToList(), command.Labels.ToList(), command.CorrelationId);
        }

        // Every listed object is tracked no matter how many rows were deleted. Unlike the bulk
        // add, this method opens no explicit transaction.
        foreach (var objectId in command.ObjectIds)
        {
            await TrackObjectModification(command.ObjectType, objectId);
        }
    }
}
