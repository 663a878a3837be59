/*
 * Links test cases to a requirement and deletes requirements in bulk. Assignment runs in one
 * transactional unit of work: it loads the requirement, checks the requested test cases exist,
 * skips ones already linked, adds the rest, sends a modification-tracking message, saves,
 * publishes an assigned event and completes the unit. Bulk delete caps the request size, runs the
 * single delete per id, collects failures instead of stopping, logs them and returns passed and
 * failed counts.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>, IRequirementService, ICloneService<CloneRequirement>
    {
        public async Task AssignTestCasesAsync(AssignTestCasesToRequirement assignTestCases)
        {
            // Disposed when the method exits; if anything throws first, CompleteAsync is never
            // reached.
            using var uow = CreateTransactionUow();

            var requirementEntity = await FindEntityByIdAsync(assignTestCases.RequirementId);
            var testCases = await _testCaseService.GetBatchAsync(assignTestCases.TestCaseIds.ToList());
            var existingTestCaseIds = testCases.Select(t => t.Id).ToList();

            // Compares counts of found versus requested ids; with ids 1,2,3 and only 1 and 3
            // found, 2 is not 3, so the error carries the missing id 2.
            if (existingTestCaseIds.Count != assignTestCases.TestCaseIds.Length)
            {
                var missingTestCaseIds = assignTestCases.TestCaseIds.Except(existingTestCaseIds);
                throw new CustomNotFoundException(UiPath.TestManagementHub.Common.Validators.ErrorCodes.NotFound_Requirement_TestCaseAssignment, new KeyValuePair<string, object>("id", missingTestCaseIds));
            }

            // Reads links already present for this requirement among the requested ids, so
            // repeating an assignment adds no duplicate rows: requesting 1,2 with 2 already linked
            // adds only 1.
            var alreadyAssignedTestCaseIds = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(assignment => assignment.RequirementId == assignTestCases.RequirementId && assignTestCases.TestCaseIds.Contains(assignment.TestCaseId))
                .Select(assignment => assignment.TestCaseId)
                .ToArrayAsync(CancellationToken);

            // Deferred query, run by AddRange; RequirementId is left unset because adding to the
            // requirement's navigation collection supplies the relationship.
            var newAssignments = from testCaseId in assignTestCases.TestCaseIds
                                 where !alreadyAssignedTestCaseIds.Contains(testCaseId)
                                 select new RequirementTestCaseAssignmentEntity
                                 {
                                     TestCaseId = testCaseId
                                 };
            requirementEntity.RequirementTestCaseAssignments.AddRange(newAssignments);

            var trackModification = new TrackModification
            {
                ObjectType = ObjectType.Requirement,
                ObjectId = assignTestCases.RequirementId
            }.UseCommandContext(_operationContextAccessor);
            // Sent inside the unit of work, before the changes are saved.
            await _simpleServiceBus.Send<TrackModification>(trackModification);

            // Save, then publish, then complete: the event goes out only after the save succeeds
            // and before the transaction is committed.
            await uow.SaveChangesAsync(CancellationToken);
            await PublishFromAsync<AssignedTestCasesToRequirement>(assignTestCases);
            await uow.CompleteAsync(CancellationToken);
        }

        public async Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload)
        {
            // Checked before any deletion, so with a limit of 100 a request of 101 ids deletes
            // nothing.
            if (bulkReqPayload.Ids.Length > _applicationConfiguration.MaxObjectCountPerRequest)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, string.Format(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_BulkOperation_Max_Requirement_Count, _applicationConfiguration.MaxObjectCountPerRequest));
            }

            var exceptions = new List<Exception>();
            foreach (var id in bulkReqPayload.Ids)
            {
                var deleteRequirement = new DeleteRequirement
                {
                    Id = id
                }.UseCommandContext(_operationContextAccessor);

                // Each delete is independent: one failure neither stops later ids nor undoes
                // earlier deletes.
                try
                {
                    await DeleteAsync(deleteRequirement);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                // Failure messages are only logged; the caller receives counts alone.
                _logger.LogError($"{nameof(DeleteRequirement)}, Number of exceptions = {exceptions.Count}, exceptions:  {string.Join(", ", exceptions.Select(e => e.Message))}");
            }

            // Counts each id occurrence: 5 ids with 2 failures gives Failed 2 and Passed 3.
            return new BulkDeleteResponseDto
            {
                Failed = exceptions.Count,
                Passed = bulkReqPayload.Ids.Length - exceptions.Count
            };
        }

    }
}
