/*
 * Stores and queries the rows that link a Test Manager test execution to XRay connections, where
 * one execution can have rows for several connections. Creation goes through the base service, and
 * each update method loads the matching rows inside a transactional unit of work. It maps the
 * command onto those tracked entities and commits, so changes persist only once CompleteAsync
 * runs. Read methods filter by TmTestExecutionId or ConnectionId. Deletion removes a connection's
 * rows directly through the db context.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Messaging;


namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl
{
    [UnitOfWork(enabled: true)]
    public class XRayTestExecutionService
        : BaseEntityWithIdService<XRayConnectorDbContext, XRayTestExecutionEntity, XRayTestExecutionDto>,
        IXRayTestExecutionService
    {
        public XRayTestExecutionService(IDbContextProvider<XRayConnectorDbContext> dbContextProvider, IServiceUtilities<XRayTestExecutionService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
        {
        }

        public async Task<XRayTestExecutionDto> CreateXRayTestExecutionAsync(CreateXRayTestExecution createXRayTestExecution)
        {
            var xRayTestExecutionEntity = await CreateEntityAsync(createXRayTestExecution);
            return MapToDto(xRayTestExecutionEntity);
        }

        [UnitOfWork(enabled: true)]
        public async Task<IEnumerable<XRayTestExecutionDto>> UpdateXRayTestExecutionsAsync(UpdateXRayTestExecution updateXRayTestExecution)
        {

            using var uow = CreateTransactionUow();
            // Several rows can share one TmTestExecutionId, so every matching row receives the
            // same mapped fields; when nothing matches, the commit has no changes and an empty
            // sequence is returned.
            var entities = await GetQueryable().Where(te => te.TmTestExecutionId == updateXRayTestExecution.TmTestExecutionId).ToListAsync(_operationContextAccessor.CancellationToken);
            foreach (XRayTestExecutionEntity entity in entities)
            {
                _mapper.Map(updateXRayTestExecution, entity);
            }
            // The loaded entities are tracked, so committing the unit of work saves the mapped
            // changes; the DTOs are then built from those same updated instances.
            await uow.CompleteAsync(CancellationToken);
            return _mapper.Map<IEnumerable<XRayTestExecutionDto>>(entities);
        }

        [UnitOfWork(enabled: true)]
        public async Task<IEnumerable<XRayTestExecutionDto>> UpdateXRayTestExecutionsForConnectionAsync(UpdateXRayTestExecution updateXRayTestExecution, Guid connectionId)
        {

            using var uow = CreateTransactionUow();
            // The extra ConnectionId condition limits the update to one connection's rows, leaving
            // other connections of the same execution unchanged.
            var entities = await GetQueryable()
                .Where(te => te.TmTestExecutionId == updateXRayTestExecution.TmTestExecutionId && te.ConnectionId == connectionId)
                .ToListAsync(_operationContextAccessor.CancellationToken);
            foreach (XRayTestExecutionEntity entity in entities)
            {
                _mapper.Map(updateXRayTestExecution, entity);
            }
            await uow.CompleteAsync(CancellationToken);
            return _mapper.Map<IEnumerable<XRayTestExecutionDto>>(entities);
        }

        [UnitOfWork(enabled: true)]
        public async Task<XRayTestExecutionDto> UpdateXRayTestExecutionJiraLinkAsnyc(Guid id, long jiraId, string jiraKey)
        {

            using var uow = CreateTransactionUow();
            var entity = await FindEntityByIdAsync(id, false);
            // An unknown id logs a warning and returns null instead of throwing, so callers must
            // check for null.
            if (entity == null)
            {
                _logger.LogWarning($"TestExecution not found in XRayDb: {id}");
                return null;
            }
            entity.JiraId = jiraId;
            entity.JiraKey = jiraKey;
            // The new Jira id and key are saved together with a successful sync status and the
            // current UTC time.
            entity.SyncTimestamp = DateTime.UtcNow;
            entity.SyncStatus = SyncStatus.Success;
            await uow.CompleteAsync(CancellationToken);
            return _mapper.Map<XRayTestExecutionDto>(entity);
        }

        public async Task<List<XRayTestExecutionDto>> GetXRayTestExecutionsByTmTestExecutionIdAsync(Guid tmTestExecutionId)
        {
            _logger.LogDebug($"GetXRayTestExecutionsByTmTestExecutionId {tmTestExecutionId}");
            var entitiesQuery = GetQueryable().Where(te => te.TmTestExecutionId == tmTestExecutionId);
            // ProjectTo turns the mapping into the query's select, so DTOs are read without
            // materializing tracked entities.
            return await _mapper.ProjectTo<XRayTestExecutionDto>(entitiesQuery).ToListAsync(_operationContextAccessor.CancellationToken);
        }

        public async Task<List<Guid>> GetXRayConnectionIdsByTmTestExecutionIdAsync(Guid tmTestExecutionId)
        {
            // Distinct collapses repeated connections, so rows (E,C1), (E,C1), (E,C2) yield [C1,
            // C2].
            return await GetQueryable().Where(te => te.TmTestExecutionId == tmTestExecutionId).Select(te => te.ConnectionId).Distinct().ToListAsync(_operationContextAccessor.CancellationToken);
        }

        public async Task<IEnumerable<Guid>> GetTmTestExecutionIdsWithSingleConnectionByConnectionIdAsync(Guid connectionId)
        {
            // The nested Any drops any execution that also has a row under a different connection.
            // If E1 is linked only to C1 and E2 to both C1 and C2, asking for C1 returns [E1].
            // With no Distinct, an execution with two C1 rows appears twice.
            return await GetQueryable()
                .Where(x => x.ConnectionId == connectionId && !GetQueryable().Any(te => te.TmTestExecutionId == x.TmTestExecutionId && te.ConnectionId != connectionId))
                .Select(x => x.TmTestExecutionId)
                .ToListAsync(_operationContextAccessor.CancellationToken);
        }

        public async Task DeleteXRayTestExecutionsByConnectionIdAsync(Guid connectionId)
        {
            var entitiesToDelete = await GetQueryable().Where(x => x.ConnectionId == connectionId).ToListAsync(_operationContextAccessor.CancellationToken);

            // When no rows match, the method returns early and SaveChangesAsync is not called.
            if (!entitiesToDelete.Any())
            {
                return;
            }

            var dbContext = GetDbContext();
            // RemoveRange marks the loaded entities as deleted, and the following SaveChangesAsync
            // commits at once rather than through a unit of work created here.
            dbContext.TestExecutions.RemoveRange(entitiesToDelete);
            await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
        }
    }
}
