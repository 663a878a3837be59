/*
 * Adds cloning, label-based test set lookup, hard deletion and the lifecycle hooks that the base
 * entity service runs around creating, updating and patching test cases. Cloning does no copying
 * here; it only queues a background task. The update hooks share per-operation context data:
 * OnBeforeUpdateAndMap stores under IsAutomationChangingProperty whether the automation link
 * changes, and OnAfterUpdate reads that flag back, so the before hook must run first within the
 * same operation. Patching reads a separate AllowExternalEntityProperty flag. After a create,
 * update or patch, the system label is refreshed and an event is published on the service bus.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Linq.Expressions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Constants;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService
    : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
    ITestCaseService,
    ICloneService<CloneTestCase>,
    ITestCaseQueryService
{
    /// <summary>
    /// Returns as soon as the task is queued, so the clone is not finished when this completes. The
    /// handler receives the name, source, include options, project and tenant, and runs with up to
    /// 3 retries and a fixed timeout.
    /// </summary>
    public async Task CloneAsync(CloneCommand<CloneTestCase> command)
    {
        // Converts the requested include options into the TestCase shape that the background task
        // arguments expect.
        var includes = _mapper.Map<TestCase>(command.Includes);
        var args = new CloneBackgroundTaskArgs<TestCase>
        {
            Name = command.Name,
            SourceId = command.SourceId,
            CorrelationId = command.CorrelationId,
            Includes = includes,
            ProjectId = command.ProjectId,
            TenantId = command.TenantId
        };

        // Scheduling at the current UTC time lets the task run as soon as a worker picks it up.
        // The correlation id goes into both the arguments and the options.
        await _backgroudTaskService.EnqueueAsync<CloneTestCaseBackgroundTaskHandler>(
            args,
            new BackgroundTaskOptions
            {
                ScheduledTime = DateTime.UtcNow,
                CorrelationId = command.CorrelationId,
                TenantId = command.TenantId,
                MaxRetries = 3,
                Timeout = TmhConstants.CloneBackgroundTaskTimeout
            });
    }

    /// <summary>
    /// Awaits the query built by FetchDynamicTestCasesQueryableAsync, runs it, and maps the
    /// resulting entities to DTOs.
    /// </summary>
    public async Task<IEnumerable<TestCaseDto>> GetDynamicTestCasesForTestSet(Guid testSetId)
    {
        var testCasesQuery = await FetchDynamicTestCasesQueryableAsync(testSetId);
        return _mapper.Map<IEnumerable<TestCaseDto>>(await testCasesQuery.ToListAsync(CancellationToken));
    }

    /// <summary>
    /// Runs two queries: first the ids of matching test cases, then the distinct sets they are
    /// assigned to. For example, if labeled cases A and B exist, A is in set S1, and B is in S1 and
    /// S2, the result is [S1, S2].
    /// </summary>
    public async Task<IEnumerable<Guid>> GetTestSetsByTestCaseLabels(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel)
    {
        // The project's test cases that carry any of the requested labels.
        var testCaseIds = await GetQueryable<TestCaseEntity>().Where(elem => elem.ProjectId == searchObjectByLabelsRequestModel.ProjectId
                                 && elem.ObjectLabels.Any(label => searchObjectByLabelsRequestModel.Labels.Contains(label.Name)))
                             .Select(elem => elem.Id)
                             .ToListAsync(CancellationToken);
        // The id list from the first query is used in Contains. If no test case matched, the list
        // is empty and no test set ids are returned.
        var testSetIds = await GetQueryable<TestSetTestCaseAssignmentEntity>().Where(elem => testCaseIds.Contains(elem.TestCaseId))
                                     .Select(elem => elem.TestSetId).Distinct()
                                     .ToListAsync(CancellationToken);
        return testSetIds ?? new List<Guid>();
    }

    /// <summary>
    /// Deletes the test case row outright, together with its test set and requirement assignments,
    /// inside one transaction. The whole attempt is retried on concurrency conflicts or any
    /// exception ShouldRetry accepts.
    /// </summary>
    public async Task HardDeleteTestCaseAsync(Guid testCaseId)
    {
        await Retry.IfThrowsAsync(
            async () =>
            {
                // Each attempt opens its own transaction unit of work, so a retry does not reuse
                // state from a failed attempt.
                using var uow = CreateTransactionUow();

                var toUnassignFromTestSets = GetQueryable<TestSetTestCaseAssignmentEntity>().Where(elem => elem.TestCaseId == testCaseId);
                // Removes the link rows so that no test set or requirement assignment still points
                // at the deleted case.
                GetEntitySet<TestSetTestCaseAssignmentEntity>().RemoveRange(toUnassignFromTestSets);

                var toUnassignFromRequirements = GetQueryable<RequirementTestCaseAssignmentEntity>().Where(elem => elem.TestCaseId == testCaseId);
                GetEntitySet<RequirementTestCaseAssignmentEntity>().RemoveRange(toUnassignFromRequirements);

                // Filtering with Where instead of a single lookup means a missing id removes
                // nothing and raises no not-found error.
                var testCaseEntity = GetEntitySet<TestCaseEntity>().Where(testCase => testCase.Id == testCaseId);
                GetEntitySet<TestCaseEntity>().RemoveRange(testCaseEntity);
                // Commits all three removals together. An exception thrown here is passed to the
                // retry predicate.
                await uow.CompleteAsync(CancellationToken);
            },
            _serviceUtilities.Logger,
            ex => ex is DbUpdateConcurrencyException || ShouldRetry(ex));
    }

    /// <summary>
    /// Checks automation uniqueness before requesting a new object key, so a duplicate automation
    /// fails before any key is requested.
    /// </summary>
    protected override async Task OnBeforeCreate(TestCaseEntity entity, ICommand command)
    {
        await EnsureAutomationIsUnique(entity.AutomationId);

        entity.ObjKey = await _projectSettingsService.NewObjKey(entity.ProjectId);
    }

    /// <summary>
    /// Runs once the entity has an Id and ObjKey. Those values are needed for the system label, for
    /// the custom field rows keyed by entity.Id, and for the created event.
    /// </summary>
    protected override async Task OnAfterCreate(TestCaseEntity entity, ICommand command)
    {
        // set test case system label
        await SetSystemLabelAsync(entity, command.CorrelationId);

        // create custom fields
        var createCustomFieldsCommand = new CreateCustomFields(
            entity.ProjectId,
            entity.Id,
            ObjectType.TestCase,
            command.CorrelationId);
        await _customFieldValueService.CreateCustomFieldsAsync(createCustomFieldsCommand);

        // publish event
        var createdEvent = Map<TestCaseCreated>(command, e =>
        {
            e.ObjKey = entity.ObjKey;
            e.Id = entity.Id;
        });
        await _simpleServiceBus.Publish<TestCaseCreated>(createdEvent);
    }

    /// <summary>
    /// Adjusts entity fields by command type. A plain update with no automation id clears the
    /// stored automation names. An automation update copies in the new id. Unlinking clears the
    /// connector id and foreign reference.
    /// </summary>
    protected override Task OnBeforeUpdate(TestCaseEntity entity, ICommand command)
    {
        switch (command)
        {
            case UpdateTestCase:
                if (entity.AutomationId is null)
                {
                    entity.AutomationProjectName = null;
                    entity.AutomationTestCaseName = null;
                }
                break;
            case UpdateTestCaseAutomation updateTestCaseAutomation:
                entity.AutomationId = updateTestCaseAutomation.AutomationId;
                break;
            case UnlinkTestCase _:
                entity.ConnectorTestCaseId = null;
                entity.ForeignReference = null;
                break;
        }

        return base.OnBeforeUpdate(entity, command);
    }

    /// <summary>
    /// Validates the update and records whether the automation link changes, for later use by
    /// OnAfterUpdate.
    /// </summary>
    protected override async Task OnBeforeUpdateAndMap(TestCaseEntity entity,
        ICommand command)
    {
        switch (command)
        {
            case UpdateTestCase updateTestCase:
                // fix forbidden exception - cannot update external test case
                if (!updateTestCase.AllowExternalEntity && entity.ConnectorTestCaseId is { } connectorTestCaseId && connectorTestCaseId != Guid.Empty)
                {
                    // A case counts as external when ConnectorTestCaseId is set and not
                    // Guid.Empty. Such a case can be updated only when the command sets
                    // AllowExternalEntity. A null or empty id passes this check.
                    throw new CustomInvalidOperationException(
                        ApplicationErrorCode.InvalidOperation_External_Entity,
                        ErrorCodes.InvalidOperation_TestManagement_External_Entity,
                        new KeyValuePair<string, object>("id", entity.Id));
                }

                // Compares the command's id with the one currently stored. Going from null to an
                // id is a change; null on both sides is not.
                var automationChanging = updateTestCase.AutomationId != entity.AutomationId;
                // Stored in context data so that OnAfterUpdate can decide whether to call
                // HandleAutomationChanged.
                SetContextData(IsAutomationChangingProperty, automationChanging);

                if (automationChanging)
                {
                    await EnsureAutomationIsUnique(updateTestCase.AutomationId);
                }
                break;

            case UpdateTestCaseAutomation updateTestCaseAutomation:
                automationChanging = updateTestCaseAutomation.AutomationId != entity.AutomationId;
                SetContextData(IsAutomationChangingProperty, automationChanging);

                if (automationChanging)
                {
                    await EnsureAutomationIsUnique(updateTestCaseAutomation.AutomationId);
                }

                // Logs a warning, without stopping the update, when the entity has automation
                // names but no automation id, or when the stored id differs from the command's.
                if ((entity.AutomationId == null
                     && entity.AutomationTestCaseName != null
                     && entity.AutomationProjectName != null)
                    || entity.AutomationId != updateTestCaseAutomation.AutomationId)
                {
                    _logger.LogWarning("Automation ID is null on entity. " +
                                       "This is probably an unresolved error. Command: {Command}.",
                        updateTestCaseAutomation);
                }

                break;
        }
    }

    /// <summary>
    /// All three update commands refresh the label and publish TestCaseUpdated.
    /// UpdateTestCaseAutomationNames does not set the flag in OnBeforeUpdateAndMap, so it reads the
    /// default false and skips automation handling.
    /// </summary>
    protected override async Task OnAfterUpdate(TestCaseEntity entity, ICommand command)
    {
        switch (command)
        {
            case UpdateTestCase:
            case UpdateTestCaseAutomation:
            case UpdateTestCaseAutomationNames:
                await SetSystemLabelAsync(entity, command.CorrelationId);
                await PublishFromAsync<TestCaseUpdated>(entity, e =>
                    e.CorrelationId = command.CorrelationId);

                var automationChanging = GetContextDataOrDefault(IsAutomationChangingProperty, false);
                if (automationChanging)
                {
                    await HandleAutomationChanged(entity);
                }
                break;

            // Unlinking publishes TestCaseUnlinked built from the command, not from the entity.
            case UnlinkTestCase:
                await PublishFromAsync<TestCaseUnlinked>(command);
                break;
        }
    }

    /// <summary>
    /// Unlike UpdateTestCase, a patch takes its permission from context data. When
    /// AllowExternalEntityProperty was never set, the default false blocks patching any case with a
    /// non-empty connector id.
    /// </summary>
    protected override Task OnBeforePatch(TestCaseEntity entity, ICommand command,
        JsonPatchDocument<TestCaseEntity> patch)
    {
        // fix forbidden exception - cannot update external test case
        if (!GetContextDataOrDefault(AllowExternalEntityProperty, false)
            && entity.ConnectorTestCaseId is { } connectorTestCaseId
            && connectorTestCaseId != Guid.Empty)
        {
            throw new CustomInvalidOperationException(
                ApplicationErrorCode.InvalidOperation_External_Entity,
                ErrorCodes.InvalidOperation_TestManagement_External_Entity,
                new KeyValuePair<string, object>("id", entity.Id));
        }

        return base.OnBeforePatch(entity, command, patch);
    }

    /// <summary>
    /// Refreshes the label and publishes TestCaseUpdated. No automation-change check runs after a
    /// patch.
    /// </summary>
    protected override async Task OnAfterPatch(TestCaseEntity entity,
        ICommand command, JsonPatchDocument<TestCaseEntity> patch)
    {
        await SetSystemLabelAsync(entity, command.CorrelationId);
        await PublishFromAsync<TestCaseUpdated>(entity, e =>
            e.CorrelationId = command.CorrelationId);
    }
}
