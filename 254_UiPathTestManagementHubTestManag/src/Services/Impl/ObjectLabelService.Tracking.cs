/*
 * Lists the distinct, non-system label names attached to a set of objects, with optional prefix
 * filtering, and queues a modification-tracking command on the service bus. The label query starts
 * from the base service's queryable and runs with the service's cancellation token. The tracking
 * method attaches the current operation context to the command before sending it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>, IObjectLabelService, IObjectLabelSharedService
{
    public async Task<IEnumerable<string>> GetObjectLabels(IEnumerable<Guid>? objectIds, string? searchToken)
    {
        // A null or empty id set returns null rather than an empty list, so callers must handle
        // null.
        if (objectIds == null || !objectIds.Any()) return null;
        
        // System labels are excluded, so only user-facing labels are returned.
        var query = GetQueryable()
            .Where(entity => objectIds.Contains(entity.ObjectId) && !entity.SystemLabel);

        if (!string.IsNullOrWhiteSpace(searchToken))
        {
            // This is a prefix match: the token "reg" keeps "regression" but not "preregression".
            query = query.Where(ol => ol.Name.StartsWith(searchToken));
        }

        // The same name on several objects collapses to one entry, and the results are sorted by
        // name.
        return await query
            .Select(entity => entity.Name)
            .Distinct()
            .OrderBy(label => label)
            .ToListAsync(CancellationToken);
    }

    public async Task TrackModification(ObjectType objectType, Guid objectId)
    {
        // The command carries the current operation context from the accessor along with the
        // object's type and id.
        var command = new TrackModification
        {
            ObjectType = objectType,
            ObjectId = objectId,
        }.UseCommandContext(_operationContextAccessor);
        
        await _simpleServiceBus.Send<TrackModification>((ICommand)command);
    }
}
