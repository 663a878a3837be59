/*
 * Changes which test cases belong to a test set inside one transactional unit of work. It loads
 * the test set, checks and adds the requested assignments, removes the requested unassignments,
 * sends a modification-tracking command, saves, publishes the events, and then completes the unit.
 * Test cases that are already assigned are skipped, and the caller may pass their IDs to avoid a
 * lookup. Both events are built before saving but published only after SaveChangesAsync returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Service;
using ITestSetService = UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestSetService;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>, ITestSetService, global::UiPath.TestManagementHub.Common.Services.ICloneService<CloneTestSet>
{
    /// <summary>
    /// Any of the ID arrays may be null or empty. If both change lists are empty, nothing is sent
    /// or published before the save and completion.
    /// </summary>
    public async Task AssignTestCasesToTestSetAsync(Guid[]? testCasesToAssign, Guid testSetId, Guid[]? testCasesToUnassign, Guid[]? alreadyAssignedTestCaseIds)
    {
        const bool allowExternalEntity = false;

        using var uow = CreateTransactionUow();

        var testSetEntity = await GetTestSetEntityByIdAsync(testSetId, allowExternalEntity);
        // Makes sure AddRange below has a collection to add to when the navigation is null.
        testSetEntity.TestSetTestCaseAssignments ??= new List<TestSetTestCaseAssignmentEntity>();

        AssignedTestCasesToTestSet? assignedTestCasesToTestSetEvent = null;
        TestCasesUnassignedFromTestSet? testCasesUnassignedFromTestSetEvent = null;

        if (testCasesToAssign?.Any() == true)
        {
            var includedTestCaseIds = await GetEntitySet<TestCaseEntity>()
                .Where(x => testCasesToAssign.Contains(x.Id))
                .Select(x => x.Id)
                .ToListAsync(CancellationToken);
            // Every requested ID must match an existing test case. For input [A, B] where only A
            // exists, the counts 1 and 2 differ and the exception reports B.
            if (includedTestCaseIds.Count != testCasesToAssign.Length)
            {
                var notIncludedTestCaseIds = testCasesToAssign.Except(includedTestCaseIds);
                throw new CustomNotFoundException(ErrorCodes.NotFound_TestSet_TestCaseAssignment, new KeyValuePair<string, object>("id", notIncludedTestCaseIds));
            }

            // This query runs only when the caller did not supply the already-assigned IDs. It is
            // limited to the requested IDs within this test set.
            alreadyAssignedTestCaseIds ??= await
                GetQueryable<TestSetTestCaseAssignmentEntity>()
                    .Where(assignment => assignment.TestSetId == testSetId && testCasesToAssign.Contains(assignment.TestCaseId))
                    .Select(assignment => assignment.TestCaseId)
                    .ToArrayAsync(CancellationToken);

            // The query is deferred, so AddRange enumerates it to create the new entities, while
            // Any only checks that at least one exists. Each new entity takes its project ID from
            // the test set.
            var entityAssignmentsToAdd = testCasesToAssign.Where(testCaseId => !alreadyAssignedTestCaseIds.Contains(testCaseId))
                .Select(testCaseId => new TestSetTestCaseAssignmentEntity
                {
                    TestSetId = testSetId,
                    TestCaseId = testCaseId,
                    ProjectId = testSetEntity.ProjectId
                }.WithTenantId(_operationContextAccessor));
            if (entityAssignmentsToAdd.Any())
            {
                testSetEntity.TestSetTestCaseAssignments.AddRange(entityAssignmentsToAdd);
                // The event is raised only when at least one new row is added, so re-assigning
                // only existing test cases publishes nothing.
                assignedTestCasesToTestSetEvent = new AssignedTestCasesToTestSet { Id = testSetId }.UseEventContext(_operationContextAccessor);
            }
        }

        if (testCasesToUnassign?.Any() == true)
        {
            // Only rows that exist are removed. Unknown IDs are ignored here, unlike the assign
            // path, which throws.
            var assignmentsToDelete = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(elem => testCasesToUnassign.Contains(elem.TestCaseId) && elem.TestSetId == testSetId)
                .ToArrayAsync(CancellationToken);
            if (assignmentsToDelete.Any())
            {
                // The event is mapped from the loaded rows before they are marked for removal.
                testCasesUnassignedFromTestSetEvent = _mapper.Map<TestCasesUnassignedFromTestSet>(assignmentsToDelete).UseEventContext(_operationContextAccessor);
                GetEntitySet<TestSetTestCaseAssignmentEntity>().RemoveRange(assignmentsToDelete);
            }
        }

        // The tracking command goes out whenever either list is non-empty, even if no row actually
        // changed, and it is sent before the save.
        if (testCasesToAssign?.Any() == true || testCasesToUnassign?.Any() == true)
        {
            var command = new TrackModification { ObjectType = ObjectType.TestSetTestCaseAssignment, ObjectId = testSetId }.UseCommandContext(_operationContextAccessor);
            await _simpleServiceBus.Send<TrackModification>(command);
        }

        // Additions and removals are persisted together in one save.
        await uow.SaveChangesAsync(CancellationToken);

        if (assignedTestCasesToTestSetEvent is not null)
        {
            await _simpleServiceBus.Publish<AssignedTestCasesToTestSet>(assignedTestCasesToTestSetEvent);
        }

        if (testCasesUnassignedFromTestSetEvent is not null)
        {
            await _simpleServiceBus.Publish<TestCasesUnassignedFromTestSet>(testCasesUnassignedFromTestSetEvent);
        }

        // Completion comes last, after both publishes have been awaited.
        await uow.CompleteAsync(CancellationToken);
    }
}
