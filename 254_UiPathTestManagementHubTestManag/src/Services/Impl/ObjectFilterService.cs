/*
 * Keeps filter expressions tied to an object and a filter type. The assign path looks for an
 * existing row by object, project and type, then creates, updates or deletes it depending on
 * whether the incoming expression has values. Each change made through assignment ends by sending
 * a TrackModification message for the owning object on the service bus.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class ObjectFilterService : BaseEntityWithIdService<TestManagementDbContext, ObjectFilterEntity, ObjectFilterDto>, IObjectFilterService
{
    public ObjectFilterService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<ObjectFilterService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task<ObjectFilterDto> GetByObjectIdAndFilterTypeAsync(Guid objectId, FilterType filterType)
    {
        // The filter type enums are compared as integers. SingleOrDefaultAsync gives null when
        // nothing matches and throws when several rows match.
        var result = await GetQueryable()
            .Where(e => e.ObjectId == objectId
            && (int)e.FilterType == (int)filterType)
            .SingleOrDefaultAsync(CancellationToken);

        return _mapper.Map<ObjectFilterDto>(result);
    }

    public async Task<ObjectFilterDto> AssignObjectFilterAsync(AssignObjectFilter command)
    {
        // Unlike the lookup above, this match also requires the same ProjectId.
        var persistedFilter =
            await GetQueryable().SingleOrDefaultAsync(s =>
                s.ObjectId == command.ObjectId
                && s.ProjectId == command.ProjectId
                && (int)s.FilterType == (int)command.FilterType, CancellationToken);

        if (persistedFilter == null)
        {
            // With no stored filter, an empty expression is rejected instead of creating an empty
            // filter.
            if (!command.FilterExpression.HasValues)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.InvalidRequest,
                    ErrorCodes.Validation_ObjectFilter_Label_Invalid);
            }

            persistedFilter = await CreateEntityAsync(command);
        }
        else
        {
            // An empty expression on an existing filter clears it. The row is deleted and null is
            // returned, so callers must handle a null result.
            if (!command.FilterExpression.HasValues)
            {
                var deleteCommand = _mapper.Map<DeleteObjectFilter>(persistedFilter);
                await DeleteAsync(deleteCommand);

                // Tracking is called here because the early return skips the tracking call further
                // down.
                await TrackObjectModification(command.ObjectType, command.ObjectId);

                return null;
            }

            var updateCommand = _mapper.Map<UpdateObjectFilter>(command);
            // The update keeps the persisted row's Id, so the filter's identity stays the same.
            persistedFilter = await UpdateEntityAsync(updateCommand, persistedFilter.Id);
        }

        await TrackObjectModification(command.ObjectType, command.ObjectId);

        return MapToDto(persistedFilter);
    }

    public Task DeleteAsync(DeleteObjectFilter deleteObjectFilterCmd)
    {
        return base.DeleteEntityAsync(deleteObjectFilterCmd, deleteObjectFilterCmd.Id);
    }

    private async Task TrackObjectModification(ObjectType objectType, Guid objectId)
    {
        // The message takes its command context from the current operation context accessor.
        var trackModification = new TrackModification { ObjectType = objectType, ObjectId = objectId }
            .UseCommandContext(_operationContextAccessor);

        await _simpleServiceBus.Send<TrackModification>(trackModification);
    }
}
