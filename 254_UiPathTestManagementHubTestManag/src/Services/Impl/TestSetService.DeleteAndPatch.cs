/*
 * Cleans up the data tied to a test set and applies JSON patches to test sets. Cleanup sends a
 * service-bus command for externally linked sets, then clears assigned test cases, labels and
 * custom field values in that order. Patching stores the external-entity flag in the context data,
 * maps the DTO patch to entity property paths, and hands both patches to the shared patch routine.
 */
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

    private async Task DeleteRelatedDataAsync(TestSetEntity entity, ICommand command)
    {
        // Only test sets with an external id get the DeleteExternalTestSet command;
        // UseCommandContext attaches the current operation context to the message.
        if (entity.ExternalTestSetId.HasValue)
        {
            //no need to remove x2x link, as the target test set is soft deleted
            await _simpleServiceBus.Send<DeleteExternalTestSet>(new DeleteExternalTestSet
            {
                Id = entity.Id,
                ProjectId = entity.ProjectId,
                Source = entity.Source,
                ExternalTestSetId = entity.ExternalTestSetId.Value
            }.UseCommandContext(_operationContextAccessor));
        }

        // An empty TestCaseIds list asks that no test cases stay assigned, with
        // AllowExternalEntity set to true whatever the set's source.
        await UpdateAssignedTestCasesAsync(new UpdateAssignedTestCasesOnTestSet
        {
            TestSetId = entity.Id,
            TestCaseIds = [],
            AllowExternalEntity = true
        }.UseCommandContext(_operationContextAccessor));

        // Labels are removed under the triggering command's correlation id, while custom field
        // values are removed by object id alone.
        await _objectLabelService.DeleteAllByObjectIdAsync(entity.Id, command.CorrelationId);
        await _customFieldValueService.DeleteAllByObjectIdAsync(entity.Id);
    }

    public async Task PatchAsync(Patch<TestSetDto> patchTestSet, bool allowExternalEntity = false)
    {
        // The flag goes into context data before PatchEntityAsync runs.
        SetContextData(AllowExternalEntityProperty, allowExternalEntity);

        // manually create JSON patch document with proper entity property names (DB JSON column)
        var dbPatchDoc = _mapper.Map<JsonPatchDocument<TestSetEntity>>(patchTestSet.PatchDocument);

        // The original DTO patch and the mapped entity patch are both passed, along with the id of
        // the patched test set.
        await PatchEntityAsync(patchTestSet, dbPatchDoc, patchTestSet.Id);
    }
}
