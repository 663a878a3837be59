/*
 * Manages requirement data beyond basic CRUD: linking requirements to test cases, clearing
 * connector links, patching, label search and requesting test case generation. Most writing
 * methods follow the same order: open a transactional unit of work, change tracked entities, save,
 * publish an event, then complete the unit. The overridden update and patch hooks publish events
 * after the base service applies a change. Read methods query through GetQueryable and return
 * plain ID lists or paged DTOs.
 */
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Sorting;
using AutoMapper;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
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

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>, IRequirementService, ICloneService<CloneRequirement>
    {
        /// <inheritdoc />
        public async Task UnlinkBatchAsync(IEnumerable<Guid> requirementIdsToUnlink)
        {
            using var uow = CreateTransactionUow();
            // IDs that match no requirement are skipped, so an empty or unknown list leaves
            // everything as is.
            var entities = GetQueryable().Where(x => requirementIdsToUnlink.Contains(x.Id));
            // Each matching requirement is streamed and loses both its connector ID and foreign
            // reference, which detaches it from the external source; AsUpdated stamps it with the
            // current operation context.
            await entities.ForEachAsync(x =>
            {
                x.ConnectorRequirementId = null;
                x.ForeignReference = null;
                x.AsUpdated(_operationContextAccessor);
            }, CancellationToken);
            await uow.CompleteAsync(CancellationToken);
        }

        /// <summary>
        /// The command type decides the event: UpdateRequirement publishes RequirementUpdated
        /// carrying the entity's ObjKey, UnlinkRequirement publishes RequirementUnlinked, and any
        /// other command publishes nothing.
        /// </summary>
        protected override async Task OnAfterUpdate(RequirementEntity entity, ICommand command)
        {
            switch (command)
            {
                case UpdateRequirement _:
                    await PublishFromAsync<RequirementUpdated>(command, e => e.ObjKey = entity.ObjKey);
                    break;
                case UnlinkRequirement _:
                    await PublishFromAsync<RequirementUnlinked>(command, null);
                    break;
            }
        }

        protected override Task OnBeforePatch(RequirementEntity entity, ICommand command, JsonPatchDocument<RequirementEntity> patch)
        {
            // The entity is checked before the base patch hook runs, so the patch is applied only
            // once that check has passed.
            ValidateLocalEntity(entity);
            return base.OnBeforePatch(entity, command, patch);
        }

        public Task PatchAsync(PatchRequirement patchRequirement)
        {
            // AutoMapper turns the request's patch operations into a patch document typed against
            // the entity, which the base patch logic applies to the entity loaded by Id.
            var jsonPatchDocument = _mapper.Map<JsonPatchDocument<RequirementEntity>>(patchRequirement.Patch);

            return PatchEntityAsync(patchRequirement, jsonPatchDocument, patchRequirement.Id);
        }

        protected override Task OnAfterPatch(RequirementEntity entity, ICommand command, JsonPatchDocument<RequirementEntity> patch)
            => PublishFromAsync<RequirementUpdated>(entity, e => e.CorrelationId = command.CorrelationId);

        public async Task AssignTestCaseAsync(AssignTestCasesToRequirement assignTestCases)
        {
            using var uow = CreateTransactionUow();
            var requirementEntity = await FindEntityByIdAsync(assignTestCases.RequirementId);

            var foundTestCaseIds = (await _testCaseService.GetBatchAsync(assignTestCases.TestCaseIds.ToList())).Select(t => t.Id).ToList();
            // Every requested test case must exist: for IDs [A, B, C] where only A and C are
            // found, the counts are 2 and 3, and the exception lists B.
            if (foundTestCaseIds.Count != assignTestCases.TestCaseIds.Length)
            {
                var notFoundTestCaseIds = assignTestCases.TestCaseIds.Except(foundTestCaseIds);
                throw new CustomNotFoundException(ErrorCodes.NotFound_Requirement_TestCaseAssignment,
                    new KeyValuePair<string, object>("id", notFoundTestCaseIds));
            }

            // Test cases already linked to this requirement are looked up so they can be skipped,
            // which keeps a repeated assignment from adding duplicate rows.
            var alreadyAssignedTestCaseIds = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(assignment => assignment.RequirementId == assignTestCases.RequirementId
                                     && assignTestCases.TestCaseIds.Contains(assignment.TestCaseId))
                .Select(assignment => assignment.TestCaseId)
                .ToArrayAsync(CancellationToken);

            // This query is lazy and runs only when AddRange enumerates it. Each new row takes the
            // requirement's ProjectId and the current tenant.
            var assignments = assignTestCases.TestCaseIds
                .Where(testCaseId => !alreadyAssignedTestCaseIds.Contains(testCaseId))
                .Select(testCaseId => new RequirementTestCaseAssignmentEntity
                {
                    RequirementId = assignTestCases.RequirementId,
                    TestCaseId = testCaseId,
                    ProjectId = requirementEntity.ProjectId
                }.WithTenantId(_operationContextAccessor));


            requirementEntity.RequirementTestCaseAssignments.AddRange(assignments);

            var trackModification = new TrackModification
            {
                ObjectType = Common.Enums.ObjectType.Requirement,
                ObjectId = assignTestCases.RequirementId
            }.UseCommandContext(_operationContextAccessor);

            // The modification message is sent before the save, inside the same unit of work.
            await _simpleServiceBus.Send<TrackModification>(trackModification);
            // Changes are saved before the event is published, and the unit is completed only
            // after publishing.
            await uow.SaveChangesAsync(CancellationToken);

            await PublishFromAsync<AssignedTestCasesToRequirement>(assignTestCases, null);

            await uow.CompleteAsync(CancellationToken);
        }

        /// <summary>
        /// Returns an empty list when no assignment exists; it does not check that the requirement
        /// itself exists.
        /// </summary>
        public async Task<IEnumerable<Guid>> GetAssignedTestCaseIdsAsync(Guid requirementId)
        {
            return await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(elem => elem.RequirementId == requirementId)
                .Select(col => col.TestCaseId)
                .ToListAsync(CancellationToken);
        }



        /// <inheritdoc />
        public async Task UnassignTestCaseAsync(UnAssignTestCasesFromRequirement unAssignTestCasesFromRequirement)
        {
            using var uow = CreateTransactionUow();
            var assignmentsToDelete = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(elem => unAssignTestCasesFromRequirement.TestCaseIds.Contains(elem.TestCaseId) &&
                        elem.RequirementId == unAssignTestCasesFromRequirement.RequirementId)
                .ToListAsync(CancellationToken);
            // When nothing matches, the method logs and returns early, with no tracking, save,
            // event or unit completion.
            if (!assignmentsToDelete.Any())
            {
                _logger.LogInformation($"UnAssignTestCaseAsync: no match between TestCaseIds and Requirement in linking Table.");
                return;
            }

            GetEntitySet<RequirementTestCaseAssignmentEntity>().RemoveRange(assignmentsToDelete);
            await TrackModificationAsync(new TrackModification()
            {
                ObjectType = Common.Enums.ObjectType.Requirement,
                ObjectId = unAssignTestCasesFromRequirement.RequirementId
            });
            await uow.SaveChangesAsync(CancellationToken);

            // The event is built from the removed assignment rows, which are still held in memory
            // after the save.
            await PublishFromAsync<TestCasesUnassignedFromRequirement>(assignmentsToDelete, e => e.CorrelationId = unAssignTestCasesFromRequirement.CorrelationId);

            await uow.CompleteAsync(CancellationToken);
        }

        public async Task<PagingModel<RequirementDto>> GetByLabelAsync(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel, PagingSortingRequestModel pagingSortingRequestModel)
        {
            _logger.LogDebug($"GetByLabelAsync {searchObjectByLabelsRequestModel}");
            // Labels are de-duplicated before the limit check, so ["a", "a", "b"] counts as 2
            // labels.
            var labels = searchObjectByLabelsRequestModel.Labels.ToHashSet();
            var maxLimitForObjectCountPerRequest = _applicationConfiguration.MaxObjectCountPerRequest;
            if (labels.Count > maxLimitForObjectCountPerRequest)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ItemLimitInRequest, string.Format(ErrorCodes.Validation_Per_Request_Max_Label_Count_Exceeded, maxLimitForObjectCountPerRequest));
            }

            // A requirement matches when it belongs to the requested project and has at least one
            // label whose name is in the set.
            var requirements = GetQueryable().Where(rq => rq.ProjectId == searchObjectByLabelsRequestModel.ProjectId &&
                                                           rq.ObjectLabels.Any(ol => labels.Contains(ol.Name)));
            // Sorting is applied only for a non-blank OrderBy; otherwise the query's own order is
            // kept.
            if (!string.IsNullOrWhiteSpace(pagingSortingRequestModel.OrderBy)) 
            {
                requirements = requirements.Sort(pagingSortingRequestModel.OrderBy); 
            }
            // Skip and Top page the query, and the results are mapped to DTOs with AutoMapper.
            var pagingModel = await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, requirements, pagingSortingRequestModel.Top, pagingSortingRequestModel.Skip, CancellationToken);
            return pagingModel;
        }

        public async Task GenerateTestCasesAsync(Guid requirementId)
        {
            // Only a command is built here. The requirement is not loaded or checked, and no unit
            // of work is opened; the correlation ID comes from the current operation context.
            var createTestCasesFromRequirement = new GenerateTestCasesForRequirement
            {
                RequirementId = requirementId,
                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId
            };

            // The command is published on the service bus, so test case generation is handed to
            // whatever handles GenerateTestCasesForRequirement.
            await _simpleServiceBus.Publish<GenerateTestCasesForRequirement>(createTestCasesFromRequirement);
        }
    }
}
