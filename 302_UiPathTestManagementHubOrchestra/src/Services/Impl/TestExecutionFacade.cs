/*
 * Finds or creates the test-management execution that matches an orchestrator test-set execution
 * in a project, and returns its id. A lookup first checks a cache on the
 * OrchestratorExecutionSyncContext, then the test execution service, and only then creates a new
 * execution. Creation uses the linked test set, found through a second cache or the linked test
 * set service. Both caches grow as results are found, so later calls sharing the same context
 * reuse them. A duplicate-key or concurrency failure leads to one retry of the whole sequence.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using UiPath.TestManagementHub.Orchestrator.Extensions;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    public class TestExecutionFacade : ITestExecutionFacade
    {
        private readonly ITestExecutionService _testExecutionService;
        private readonly ILinkedTestSetService _linkedTestSetService;

        public TestExecutionFacade(
            ITestExecutionService testExecutionService,
            ILinkedTestSetService linkedTestSetService)
        {
            _testExecutionService = testExecutionService;
            _linkedTestSetService = linkedTestSetService;
        }

        /// <summary>
        /// When another writer inserts the same execution first, the insert fails with a
        /// duplicate-key or concurrency error. The retry runs every step again, so the existing row
        /// can be picked up by the service lookup instead of inserted twice. An exception on the
        /// retry is not caught and reaches the caller.
        /// </summary>
        public async Task<Guid> GetOrCreateTestExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, TestSetExecutionDto testSetExecution, Guid projectId)
        {
            try
            {
                return await GetOrCreateTestExecutionInternalAsync(orchestratorSyncContext, testSetExecution, projectId);
            }
            catch (Exception e) when (e.IsDuplicateKeyException() || e is DbUpdateConcurrencyException)
            {
                // Only check the DB when there may be a concurrency issue.
                return await GetOrCreateTestExecutionInternalAsync(orchestratorSyncContext, testSetExecution, projectId);
            }
        }

        private async Task<Guid> GetOrCreateTestExecutionInternalAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, TestSetExecutionDto testSetExecution, Guid projectId)
        {
            // A cache hit, matched on test-set execution id and project, returns without any
            // service call.
            var testExecutionInfo = orchestratorSyncContext.TestExecutionCache.FirstOrDefault(te => te.Matches(testSetExecution.Id, projectId));
            if (testExecutionInfo != null)
            {
                return testExecutionInfo.TestExecutionId;
            }

            var testExecutionId = await _testExecutionService.GetIdAndUpdateAsync(
                projectId,
                testSetExecution.BatchExecutionKey,
                testSetExecution.Id);

            // A null id means the service found no execution for this project, batch execution key
            // and test-set execution id, so one has to be created.
            if (testExecutionId == null)
            {
                TestSetKeysDto testSetKeys = testSetExecution.TestSetKeys();

                LinkedTestSetTuple linkedTestSetInfo = orchestratorSyncContext.LinkedTestSetCache.FirstOrDefault(lts => lts.Matches(testSetKeys, projectId));
                // On a cache miss the result is cached even when no linked test set exists, with
                // TestSetId null. Later lookups for the same keys and project therefore skip the
                // service call.
                if (linkedTestSetInfo == null)
                {
                    var linkedTestSet = await _linkedTestSetService.GetByProjectAndOrchestratorTestSetKeysAsync(projectId, testSetKeys);
                    linkedTestSetInfo = new LinkedTestSetTuple
                    {
                        OrchestratorTestSetKeys = testSetKeys,
                        ProjectId = projectId,
                        TestSetId = linkedTestSet?.TmTestSetId,
                    };
                    orchestratorSyncContext.LinkedTestSetCache.Add(linkedTestSetInfo);
                }

                TestExecutionStatus? overridenStatus = null;
                DateTime? overridenEndTime = null;

                try
                {
                    if (testSetExecution.Status.IsFinal())
                    {
                        // Artificially insert as pending, so that TestSets (plans) that were in-progress are updated to completed.
                        // Only happens for the lowest execution level, else all the execution entities would parse through.
                        overridenStatus = testSetExecution.Status;
                        overridenEndTime = testSetExecution.EndTime;
                        // The status is swapped to Pending only for the duration of the create
                        // call.
                        testSetExecution.Status = TestExecutionStatus.Pending;
                        testSetExecution.EndTime = null;
                    }

                    testExecutionId = await _testExecutionService.CreateTestExecutionAsync(new CreateTestExecution(testSetExecution, testSetExecution.Name, projectId, linkedTestSetInfo.TestSetId));
                }
                finally
                {
                    // Runs whether the create succeeds or throws, so the caller's DTO always gets
                    // back its own final status and end time.
                    if (overridenStatus.HasValue)
                    {
                        testSetExecution.Status = overridenStatus.Value;
                        testSetExecution.EndTime = overridenEndTime;
                    }
                }
            }

            // Both found and newly created ids are cached, which lets the next call for this
            // execution return at the cache check.
            orchestratorSyncContext.TestExecutionCache.Add(new TestExecutionTuple
            {
                TestSetExecutionId = testSetExecution.Id,
                ProjectId = projectId,
                TestExecutionId = testExecutionId.Value,
            });

            return testExecutionId.Value;
        }
    }
}
