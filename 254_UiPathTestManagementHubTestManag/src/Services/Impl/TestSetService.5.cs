using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Interfaces;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(false, reason: "Calls Orchestrator in the same Uow in StartExecuteAsync -> StartExecuteExternal -> ExternalTestSetsProcessManager -> OrchestratorFacade -> StartExecuteExternalAsync ")]
public partial class TestSetService
{
    public async Task<TestExecutionDto> ExecuteAsync(ExecuteTestSet executeTestSet)
    {
        var testSet = await GetTestSetDataByTestSetIdAsync(executeTestSet.TestSetId);

        (var testCasesToExecuteAndDrivers, var testCasesToExecuteAndDependencies) =
            await BuildConnectorsPayloadAsync(executeTestSet);

        // Dependencies come first in the combined list. That list serves the empty check, the
        // membership lookup and the all-failed comparison.
        var testCasesToExecute = testCasesToExecuteAndDependencies.Concat(testCasesToExecuteAndDrivers).ToList();

        // no test cases given / configured in the test set
        if (testCasesToExecute.Count == 0)
        {
            throw new MessageException(
                SystemMessageCodes.ExecuteTestSetValidation,
                "At least one test case is required to execute!");
        }

        var exceptions = new List<Exception>();
        // The three lists are filled in step for each trigger. Every inner list holds one case,
        // matching one execution per test case.
        var testCasesTriggered = new List<List<TestCaseEntity>>();
        var executionTriggered = new List<TestCaseEntity>();
        var driversTriggered = new List<Guid>();
        // Only driver test cases are triggered. Dependencies are not started here, but they are
        // still counted in testCasesToExecute and assigned to the set below.
        foreach (var testCaseToExecute in testCasesToExecuteAndDrivers)
        {
            try
            {
                // a trigger creates a separate execution for each test cases
                testCasesTriggered.Add([testCaseToExecute]);
                executionTriggered.Add(testCaseToExecute);
                driversTriggered.Add(testCaseToExecute.Id);
            }
            catch (Exception ex)
            {
                UiPath.Core.Logging.Logging.Logger.Error($"Test case: {testCaseToExecute.Id} failed to start with exception: {ex.Message}.");
                exceptions.Add(ex);
            }
        }

        // Executions are started before the set is modified, so the assignment and field updates
        // below happen only if starting does not throw.
        var testExecution = await StartExecutionsAsync(executeTestSet, testSet.Name, testSet.Source, testSet.Type, testSet.ExternalTestSetIntegrationType, executionTriggered, testCasesTriggered, driversTriggered);

        // Looks up every executed case, drivers and dependencies alike, so any case run ad hoc
        // becomes a member of the set after execution.
        var testCasesNotPartOfTestSet = await GetTestCasesNotPartOfTestSet(testCasesToExecute);

        if(testCasesNotPartOfTestSet.Count > 0)
            await AssignTestCasesToTestSetAsync(testCasesNotPartOfTestSet, executeTestSet.TestSetId, "Updated from execution");

        await UpdateTestSetFieldsIfNeededAsync(executeTestSet, testSet);

        // Compared against the combined count of drivers and dependencies, while exceptions are
        // collected only from the driver loop, so this throws only when every case failed and no
        // dependencies were given. An empty list cannot reach here because the earlier check
        // throws first.
        if(exceptions.Count == testCasesToExecute.Count)
            throw new AggregateException("All test cases failed to start due to an exception", exceptions);

        return testExecution;
    }

    // Clean-up when a test set is deleted. The external delete is sent only when the set is linked
    // to an external set.
    private async Task DeleteRelatedDataAsync(TestSetEntity entity, ICommand command)
    {
        if (entity.ExternalTestSetId.HasValue)
        {
            //no need to remove x2x link, as the target test set is soft deleted (ADO-48724)
            await _simpleServiceBus.Send<DeleteExternalTestSet>(new DeleteExternalTestSet
            {
                Id = entity.Id,
                ProjectId = entity.ProjectId,
                Source = entity.Source,
                ExternalTestSetId = entity.ExternalTestSetId.Value
            }.UseCommandContext(_operationContextAccessor));
        }

        // Passing an empty id list clears every assignment. AllowExternalEntity lets externally
        // sourced sets be cleared too.
        await UpdateAssignedTestCasesAsync(new UpdateAssignedTestCasesOnTestSet
        {
            TestSetId = entity.Id,
            TestCaseIds = [],
            AllowExternalEntity = true
        }.UseCommandContext(_operationContextAccessor));

        // Labels and custom field values are keyed by the set id and are removed after the
        // assignments are cleared.
        await _objectLabelService.DeleteAllByObjectIdAsync(entity.Id, command.CorrelationId);
        await _customFieldValueService.DeleteAllByObjectIdAsync(entity.Id);
    }

    public async Task PatchAsync(Patch<TestSetDto> patchTestSet, bool allowExternalEntity = false)
    {
        // Must be set before the patch runs so that validation during PatchEntityAsync sees
        // whether external entities may be edited.
        SetContextData(AllowExternalEntityProperty, allowExternalEntity);

        // manually create JSON patch document with proper entity property names (DB JSON column)
        var dbPatchDoc = _mapper.Map<JsonPatchDocument<TestSetEntity>>(patchTestSet.PatchDocument);

        await PatchEntityAsync(patchTestSet, dbPatchDoc, patchTestSet.Id);
    }
}
