/*
 * Updates a test set's fields and reconciles which test cases are assigned to it. The assignment
 * update loads the current assignments in one transactional unit of work, compares them with the
 * requested ids, and hands the ids to add and the assignments to remove to
 * InternalUpdateAssignmentsAsync before completing the unit of work.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>, ITestSetService, ICloneService<CloneTestSet>
    {
        public async Task<TestSetDto> UpdateAsync(UpdateTestSet updateTestSet)
        {
            // The command's own Id selects the entity, and the saved entity is then mapped back to
            // a DTO.
            var updatedTestSet = await UpdateEntityAsync(updateTestSet, updateTestSet.Id);
            return MapToDto(updatedTestSet);
        }

        public async Task UpdateAssignedTestCasesAsync(UpdateAssignedTestCasesOnTestSet cmdUpdate)
        {
            // Disposal at method end covers every exit, including exceptions thrown before
            // CompleteAsync.
            using var transactionUow = CreateTransactionUow();

            // A null list counts as empty, so every assignment except those of external test cases
            // is removed.
            var testCaseIds = cmdUpdate.TestCaseIds ?? Array.Empty<Guid>();
            // TestCase is included because the removal filter reads ConnectorTestCaseId; if it
            // were not loaded, the ?. check would treat external cases as internal.
            var existingTestSetTestCaseAssignments = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Include(assignment => assignment.TestCase)
                .Where(assignment => assignment.TestSetId == cmdUpdate.TestSetId)
                .ToListAsync(CancellationToken);

            // Example: request {A,B} with existing {B,C}: only A is added, while B is left alone.
            var testCaseIdsToAssignTo = testCaseIds
                .Except(existingTestSetTestCaseAssignments.Select(assignment => assignment.TestCaseId))
                .ToArray();

            // The assignments of test cases missing from the request are removed. Those of external
            // test cases (synchronised from a connector) are kept unless the caller sets
            // AllowExternalEntity.
            var testCaseIdsToUnassignFrom = existingTestSetTestCaseAssignments
                .Where(assignment => !testCaseIds.Contains(assignment.TestCaseId))
                .Where(assignment => assignment.TestCase?.ConnectorTestCaseId == null || cmdUpdate.AllowExternalEntity)
                .ToArray();
            var testCasesWithAssignmentToUnassignFromIds = testCaseIdsToUnassignFrom.Select(assignment => assignment.TestCaseId).ToArray();

            await InternalUpdateAssignmentsAsync(
                cmdUpdate.TestSetId,
                testCaseIdsToAssignTo,
                testCasesWithAssignmentToUnassignFromIds,
                Array.Empty<Guid>(),
                testCaseIdsToUnassignFrom,
                cmdUpdate.AllowExternalEntity);

            // Completion runs only after the internal update returns, so a failure there skips it.
            await transactionUow.CompleteAsync(CancellationToken);
        }
    }
}
