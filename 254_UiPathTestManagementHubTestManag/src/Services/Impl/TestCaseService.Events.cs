/*
 * Runs the follow-up work for a test case after it is created, deleted or updated. Creation
 * applies the system label, creates custom field values and publishes a created event mapped from
 * the command. Deletion triggers clean-up for the entity id and then publishes a deleted event
 * carrying the current operation context. Updates branch on the command type: the three update
 * commands relabel the entity, publish an updated event and may handle an automation change, while
 * an unlink publishes only an unlinked event.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Constants;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Search.Application.Interfaces;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Platform.Abstractions.AmbientContext;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Pagination;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Actions.UiPathFolders;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Actions.UiPathProcessOrchestration;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Actions.UiPathProjects;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Abstractions;
using UiPath.TestManagementHub.Platform.Abstractions.Feature;
using AutoMapper;
using UiPath.TestManagementHub.Common.Service;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Actions.UiPathUsers;
using UiPath.TestManagementHub.Common.Extensions.Filtering;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Actions;
using UiPath.TestManagementHub.TestManagement.ServiceInterfaces;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task OnCreatedAsync(TestCaseEntity entity, ICommand command)
    {
        // The label is set first, then custom field values keyed by project, entity id and
        // TestCase object type, all under the command's correlation id.
        await SetSystemLabelAsync(entity, command.CorrelationId);
        await _customFieldValueService.CreateCustomFieldsAsync(new CreateCustomFields(entity.ProjectId, entity.Id, ObjectType.TestCase, command.CorrelationId));
        // The created event is mapped from the command, not the entity, and goes straight to the
        // service bus.
        var @event = Map<TestCaseCreated>(command);
        await _simpleServiceBus.Publish(@event);
    }

    public async Task OnDeletedAsync(TestCaseEntity entity, ICommand command)
    {
        // Clean-up is awaited before the deleted event is published.
        await TriggerTestCaseCleanUpAsync(entity.Id);
        var @event = Map<TestCaseDeleted>(entity).UseEventContext(_operationContextAccessor);
        await PublishAsync(@event);
    }

    public async Task OnUpdatedAsync(TestCaseEntity entity, ICommand command)
    {
        // Command types not listed here fall through with no action, since there is no default
        // case.
        switch (command)
        {
            //only update
            case UpdateTestCase:
            // These stacked cases share one path: relabel, publish and optionally handle
            // automation.
            case UpdateTestCaseAutomation:
            case UpdateTestCaseAutomationNames:
                await SetSystemLabelAsync(entity, command.CorrelationId);

                await PublishFromAsync<TestCaseUpdated>(entity, @event =>
                {
                    // The event is mapped from the entity, and this callback copies the
                    // AI-generated flag onto it.
                    @event.WasGeneratedByAI = entity.WasGeneratedByAI;
                });

                // When no value is stored under this key, the bool default false applies and
                // automation handling is skipped.
                var @isAutomationChanging = GetContextDataOrDefault<bool>(IsAutomationChangingProperty);
                if (@isAutomationChanging)
                {
                    await HandleAutomationChanged(entity);
                }
                break;
            //publish events
            case UnlinkTestCase:
                // Unlinking publishes an event mapped from the command and sets no label.
                await PublishFromAsync<TestCaseUnlinked>(command);
                break;
        }
    }
}
