using System.Linq.Expressions;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>,
    IObjectLabelService,
    IObjectLabelSharedService
{
    /// <summary>
    /// Adds the command's labels to every listed object, skipping names an object already has.
    /// Nothing is written when no new label is needed, unless RemoveOtherLabels is set.
    /// </summary>
    public async Task BulkAdd(BulkAddLabels command)
    {
        SanitizeInput(command);
        
        ValidateCommand(command);
        // Existing names are grouped per object in a case-insensitive set, so a label differing
        // only in case counts as already present.
        var labelsByObjectIdInDb = GetQueryable().Where(elem => command.ObjectIds.Contains(elem.ObjectId) && elem.ObjectType == command.ObjectType)
            .AsEnumerable()
            .GroupBy(objectLabel => objectLabel.ObjectId)
            .ToDictionary(
                group => group.Key,
                group => group.Select(item => item.Name).ToHashSet(StringComparer.InvariantCultureIgnoreCase)
            );

        var bulkCreate = new List<CreateObjectLabel>();
        // Objects with no labels in the database get every requested label without a lookup.
        var objectIdsWithoutAddedLabels = command.ObjectIds.Where(id => !labelsByObjectIdInDb.ContainsKey(id));
        var objectIdsWithAddedLabels = command.ObjectIds.Except(objectIdsWithoutAddedLabels);

        foreach (var objectId in objectIdsWithoutAddedLabels)
        {
            AddToCreateLabelCollection(command, command.Labels, objectId, bulkCreate);
        }

        foreach (var objectId in objectIdsWithAddedLabels)
        {
            var labelsAlreadyPresent = labelsByObjectIdInDb[objectId];
            var labelsToBeAdded = command.Labels.Where(label => !labelsAlreadyPresent.Contains(label));
            AddToCreateLabelCollection(command, labelsToBeAdded, objectId, bulkCreate);
        }

        if (bulkCreate.Any() || command.RemoveOtherLabels)
        {
            using var unitOfWork = CreateTransactionUow();
            // Deletion runs inside the same transaction as the inserts, so a failure in either
            // leaves the labels unchanged.
            if (command.RemoveOtherLabels)
            {
                // This filter compares names inside the database query, not through the
                // case-insensitive set built above.
                var objectLabelsToDelete = GetQueryable().Where(elem =>
                    command.ObjectIds.Contains(elem.ObjectId) && elem.ObjectType == command.ObjectType &&
                    !command.Labels.Contains(elem.Name));
                await DeleteEntitiesInternal(objectLabelsToDelete, unitOfWork, command.CorrelationId);
            }
            
            await CreateAllAsync(bulkCreate, unitOfWorkAvailable: true);

            // Every requested object is marked modified, including objects that received no new
            // label.
            foreach (var objectId in command.ObjectIds)
            {
                await TrackObjectModification(command.ObjectType, objectId);
            }
            
            await unitOfWork.CompleteAsync(CancellationToken);
        }
    }

}
