/*
 * Removes object labels inside a transactional unit of work, either one label matched by object id
 * and name, or in bulk for sets of objects. The single-label path saves, publishes an
 * ObjectLabelDeleted event and records the object modification itself. The bulk paths only build a
 * query and hand it, with the unit of work and a correlation id, to DeleteEntitiesInternal.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>, IObjectLabelService, IObjectLabelSharedService
    {
        public async Task DeleteObjectLabel(DeleteObjectLabel command)
        {
            using var uow = CreateTransactionUow();
            // Only the first match is removed; if none matches, nothing is saved or published.
            var objectLabelEntity = await GetQueryable().FirstOrDefaultAsync(s => s.ObjectId == command.ObjectId && s.Name == command.Label, CancellationToken);

            if (objectLabelEntity != null)
            {
                GetEntitySet().Remove(objectLabelEntity);
                // The save comes before publishing, so a failed save throws before any event goes
                // out.
                await uow.SaveChangesAsync(CancellationToken);
                var map = _mapper.Map<UiPath.TestManagementHub.TestManagement.Abstractions.Events.ObjectLabelDeleted>(command);
                // The command names the label only by object id and label text, so the removed
                // entity's Id is copied onto the mapped event.
                map.Id = objectLabelEntity.Id;
                await _simpleServiceBus.Publish<UiPath.TestManagementHub.TestManagement.Abstractions.Events.ObjectLabelDeleted>(map);
                await TrackObjectModification(objectLabelEntity.ObjectType, objectLabelEntity.ObjectId);
            }

            // This runs whether or not a label matched.
            await uow.CompleteAsync(CancellationToken);
        }

        public async Task DeleteLabelsForObjects(List<Guid> objectIds, List<string> labels, Guid correlationId)
        {
            // The query is deferred and runs later, inside DeleteEntitiesInternal. System labels
            // are excluded, and an empty objectIds or labels list matches no rows.
            IQueryable<ObjectLabelEntity> queryableEntities = GetQueryable()
                .Where(elem => objectIds.Contains(elem.ObjectId) && labels.Contains(elem.Name) && !elem.SystemLabel);

            using var uow = CreateTransactionUow();
            await DeleteEntitiesInternal(queryableEntities, uow, correlationId);
            await uow.CompleteAsync(CancellationToken);
        }

        public async Task DeleteNonSystemLabelsForObject(List<Guid> objectIds, Guid correlationId)
        {
            // Every non-system label on the given objects is selected, whatever its name.
            IQueryable<ObjectLabelEntity> queryableEntities = GetQueryable()
                .Where(elem => objectIds.Contains(elem.ObjectId) && !elem.SystemLabel);

            using var uow = CreateTransactionUow();
            await DeleteEntitiesInternal(queryableEntities, uow, correlationId);
            await uow.CompleteAsync(CancellationToken);
        }
    }
}
