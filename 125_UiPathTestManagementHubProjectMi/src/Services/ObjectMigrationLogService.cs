/*
 * Records and queries per-object migration log entries for project migration jobs, building on a
 * generic entity service base that supplies entity creation, deletion, the base query, the mapper
 * and the logger. Creation, listing, single deletion and bulk deletion each run inside a Retry
 * helper that is given the logger. Listing gathers a predicate for each request field that is set,
 * applies them in turn, orders by a comma-separated key list, then pages and maps to DTOs.
 * Counting groups one job's logs of one entity type by status. Bulk deletion by job uses the
 * injected context directly instead of the base helpers.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Domain;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;


namespace UiPath.TestManagementHub.ProjectMigration.Services
{
    public class ObjectMigrationLogService : BaseEntityWithIdService<ProjectMigrationDbContext, ObjectMigrationLogEntity, ObjectMigrationLogDto>, IObjectMigrationLogService
    {
        /// <summary>
        /// Used only by DeleteAllByMigrationJobId; the other methods go through base members built
        /// from the context provider.
        /// </summary>
        private readonly ProjectMigrationDbContext _projectMigrationDbContext;
        public ObjectMigrationLogService(IDbContextProvider<ProjectMigrationDbContext> dbContextProvider,
            IServiceUtilities<ObjectMigrationLogService> serviceUtilities,
            ProjectMigrationDbContext projectMigrationDbContext) : base(dbContextProvider, serviceUtilities)
        {
            _projectMigrationDbContext = projectMigrationDbContext;
        }

        public async Task<ObjectMigrationLogDto> CreateAsync(CreateObjectMigrationLog objectMigrationLog)
        {
            ObjectMigrationLogDto objectMigrationLogDto = null;
            // Creation and mapping share one delegate, so a retried attempt runs entity creation
            // again; the DTO is captured in the outer variable because the delegate returns
            // nothing.
            await Retry.IfThrowsAsync(async () =>
            {
                var objectMigrationLogEntity = await CreateEntityAsync(objectMigrationLog);
                objectMigrationLogDto = MapToDto(objectMigrationLogEntity);
            }, _logger);

            return objectMigrationLogDto;
        }

        public async Task<ObjectMigrationLogCountDto> GetCountAsync(ObjectMigrationLogCountRequestModel request)
        {
            // Grouping runs in the query, so the database returns one row per status rather than
            // every log entry.
            var queryable = GetQueryable()
                .Where(log =>
                log.ProjectMigrationJobId == request.ProjectMigrationJobId &&
                log.EntityType == request.EntityType)
                .GroupBy(log => log.Status).Select(group => new
                {
                    MigrationStatus = group.Key,
                    Count = group.Count()
                });

            var queryResult = await queryable.ToListAsync();

            // Statuses with no rows leave their counter at its default, and statuses other than
            // Imported and Skipped fall through the switch uncounted; e.g. groups Imported 3,
            // Skipped 2 and any other status 5 give Imported 3, Skipped 2.
            var objectMigrationLogCountDto = new ObjectMigrationLogCountDto
            {
                EntityType = request.EntityType,
                ProjectMigrationJobId = request.ProjectMigrationJobId
            };

            foreach (var item in queryResult)
            {
                switch (item.MigrationStatus)
                {
                    case MigrationStatus.Imported:
                        // Each status forms a single group, so this adds once per status and acts
                        // as an assignment.
                        objectMigrationLogCountDto.Imported += item.Count;
                        break;
                    case MigrationStatus.Skipped:
                        objectMigrationLogCountDto.Skipped += item.Count;
                        break;
                }
            }
            return objectMigrationLogCountDto;
        }

        public async Task<PagingModelDto<ObjectMigrationLogDto>> GetAsync(ObjectMigrationLogRequestModel request)
        {
            PagingModelDto<ObjectMigrationLogDto> pagingModelDto = null;

            // Each helper appends a predicate only when its request field is present. The list is
            // built before the retry, so every attempt reapplies the same conditions. Successive
            // Where calls combine them with AND, and an empty list leaves the query unfiltered
            // apart from paging.
            var conditions = new List<Expression<Func<ObjectMigrationLogEntity, bool>>>();
            AddProjectMigrationJobIdFilter(request, conditions);
            AddEntityTypeFilter(request, conditions);
            AddProjectIdFilter(request, conditions);
            AddOldObjectIdFilter(request, conditions);
            AddNewObjectIdFilter(request, conditions);
            AddStatusFilter(request, conditions);
            AddEntityNameFilter(request, conditions);
            AddNewObjectIdentifierNotEmptyFilter(request, conditions);

            await Retry.IfThrowsAsync(async () =>
            {
                var objectMigrationLogs = GetQueryable();
                foreach (var condition in conditions)
                {
                    objectMigrationLogs = objectMigrationLogs.Where(condition);
                }

                // Without OrderBy the query keeps whatever order GetQueryable gives it.
                if (!request.OrderBy.IsNullOrWhiteSpace())
                {
                    // "EntityType ASC, Created ASC": the first key sorts, each further one breaks ties
                    var keys = request.OrderBy.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                    // The first key is handed whole to the Sort extension; only the later keys are
                    // split here into a property name and an optional direction.
                    var sorted = objectMigrationLogs.Sort(keys[0]);
                    foreach (var key in keys.Skip(1).Select(k => k.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                    {
                        // Only a second token equal to "desc", in any case, sorts descending; a
                        // missing or other token sorts ascending. EF.Property resolves the column
                        // from the name string. Example: "EntityType ASC, Created desc" sorts with
                        // Sort("EntityType ASC"), then ThenByDescending on Created.
                        sorted = key.Length > 1 && key[1].Equals("desc", StringComparison.OrdinalIgnoreCase)
                            ? sorted.ThenByDescending(e => EF.Property<object>(e, key[0]))
                            : sorted.ThenBy(e => EF.Property<object>(e, key[0]));
                    }
                    objectMigrationLogs = sorted;
                }

                // The paging helper takes the filtered, ordered query with Top and Skip plus the
                // mapper for entity-to-DTO conversion, and its result is converted to the paging
                // response shape.
                pagingModelDto = (await PagingModel<ObjectMigrationLogDto>.PagingSkipTakeAsync(_mapper,
                    objectMigrationLogs,
                    request.Top,
                    request.Skip,
                    CancellationToken)).AsPagingResponse();
            }, _logger);

            return pagingModelDto;
        }
        public async Task DeleteAsync(DeleteObjectMigrationLog deleteCommand)
        {
            await Retry.IfThrowsAsync(async () =>
            {
                // The entity id is read from the delete command itself.
                await DeleteEntityAsync(deleteCommand, deleteCommand.Id, false);
            }, _logger);
        }

        public void DeleteAllByMigrationJobId(Guid jobId)
        {
            Retry.IfThrows(() =>
            {
                // The query is not materialized here; RemoveRange enumerates it, loading the job's
                // logs into the context and marking each deleted, and SaveChanges then issues the
                // deletes. A job with no logs deletes nothing. This method is synchronous, unlike
                // the rest of the service.
                var projectMigrationLogsToDelete = _projectMigrationDbContext.ObjectMigrationLogs
                .Where(log => log.ProjectMigrationJobId == jobId);

                _projectMigrationDbContext.ObjectMigrationLogs.RemoveRange(projectMigrationLogsToDelete);
                _projectMigrationDbContext.SaveChanges();
            }, _logger);
        }

        protected override Task OnBeforeCreate(ObjectMigrationLogEntity entity, ICommand command)
        {
            // The creation time is set here in UTC, replacing any value the entity held before
            // this hook.
            entity.Created = DateTime.UtcNow;
            return base.OnBeforeCreate(entity, command);
        }

        private static void AddNewObjectIdentifierNotEmptyFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            // A null flag and a false flag both leave this filter out.
            if (request.AddNewObjectIdentifierNotEmptyFilter.HasValue && request.AddNewObjectIdentifierNotEmptyFilter.Value)
            {
                // Identifiers that are only whitespace count as empty and are excluded.
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => !string.IsNullOrWhiteSpace(stepLog.NewObjectIdentifier);
                conditions.Add(condition);
            }
        }

        private static void AddEntityNameFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            if (!request.EntityName.IsNullOrWhiteSpace())
            {
                // Matches on equality with the request value, not on a partial name.
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.EntityName == request.EntityName;
                conditions.Add(condition);
            }
        }

        private static void AddProjectIdFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            if (request.ProjectId.HasValue)
            {
                // The predicate is added only when the request value has a value, so the
                // comparison never matches against a null request value.
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.ProjectId == request.ProjectId;
                conditions.Add(condition);
            }
        }

        private static void AddProjectMigrationJobIdFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            if (request.ProjectMigrationJobId.HasValue)
            {
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.ProjectMigrationJobId == request.ProjectMigrationJobId;
                conditions.Add(condition);
            }
        }

        private static void AddStatusFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            if (request.Status.HasValue)
            {
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.Status == request.Status;
                conditions.Add(condition);
            }
        }

        private static void AddEntityTypeFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            if (request.EntityType.HasValue)
            {
                // The enum value is unwrapped here, while the other nullable filters compare the
                // nullable request value directly.
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.EntityType == request.EntityType.Value;
                conditions.Add(condition);
            }
        }

        private static void AddNewObjectIdFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            // Blank or whitespace-only identifiers in the request mean no filter on the new
            // identifier.
            if (!request.NewObjectIdentifier.IsNullOrWhiteSpace())
            {
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.NewObjectIdentifier == request.NewObjectIdentifier;
                conditions.Add(condition);
            }
        }

        private static void AddOldObjectIdFilter(ObjectMigrationLogRequestModel request, List<Expression<Func<ObjectMigrationLogEntity, bool>>> conditions)
        {
            // Same rule as the new-identifier filter: the old identifier is matched only when the
            // request supplies a non-blank value.
            if (!request.OldObjectIdentifier.IsNullOrWhiteSpace())
            {
                Expression<Func<ObjectMigrationLogEntity, bool>> condition = stepLog => stepLog.OldObjectIdentifier == request.OldObjectIdentifier;
                conditions.Add(condition);
            }
        }
    }
}
