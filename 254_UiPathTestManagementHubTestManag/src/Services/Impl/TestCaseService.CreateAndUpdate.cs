/*
 * Handles the create, update and patch steps for test cases and queues their export. CreateAsync
 * loads the test case's test set and requirement assignments. It sends a TrackModification command
 * over the service bus for each linked id, then publishes one unassignment event per kind,
 * carrying the command's correlation id. UpdateAsync checks update commands and stores in context
 * data whether the automation id changes, checking uniqueness only when it does. PatchAsync stores
 * the external-entity flag, maps the DTO patch to an entity patch and hands it to
 * PatchEntityAsync.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Rbac;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Attachment.Abstractions.ValueObjects;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Common.ValueObjects;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ValueObjects.Responses;
using UiPath.TestManagementHub.Orchestrator.Abstractions.ValueObjects;
using UiPath.TestManagementHub.Orchestrator.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.ValueObjects;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.Impl.Connect;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.Scheduler.Core;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestCaseService :
            BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
            ITestCaseService,
            ICloneService<CloneTestCase>,
            ITestCaseQueryService
    {
        /// <summary>
        /// Tracks and publishes the unassignment of the test case from its test sets and requirements.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public async Task CreateAsync(
            TestCaseEntity entity,
            ICommand command)
        {
            // Loads every test set assignment row for this test case id; the rows feed both the
            // tracking commands and the mapped event.
            List<TestSetTestCaseAssignmentEntity> unassignedTestSetsData = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(elem => elem.TestCaseId == entity.Id)
                .ToListAsync(CancellationToken);

            // An empty list skips both tracking and publishing, so no event goes out without
            // assignment data.
            if (unassignedTestSetsData.Any())
            {
                // Each test set id gets its own tracking command before the event is published; a
                // test set that appears in two rows is tracked twice.
                await TrackObjectModification(ObjectType.TestSet, [.. unassignedTestSetsData.Select(x => x.TestSetId)]);
                // One event is mapped from the whole list, so a case linked to three test sets
                // yields three tracking commands but a single event.
                TestCaseUnassignedFromMultipleTestSets @event = _mapper.Map<TestCaseUnassignedFromMultipleTestSets>(unassignedTestSetsData);
                @event.CorrelationId = command.CorrelationId;
                await PublishAsync(@event);
            }

            // Requirements are handled the same way, after test sets, so test set tracking and
            // events always come first.
            List<RequirementTestCaseAssignmentEntity> unassignedRequirementsData = await GetQueryable<RequirementTestCaseAssignmentEntity>()
                .Where(elem => elem.TestCaseId == entity.Id)
                .ToListAsync(CancellationToken);

            if (unassignedRequirementsData.Any())
            {
                await TrackObjectModification(ObjectType.Requirement, [.. unassignedRequirementsData.Select(x => x.RequirementId)]);
                TestCaseUnassignedFromMultipleRequirements @event = _mapper.Map<TestCaseUnassignedFromMultipleRequirements>(unassignedRequirementsData);
                @event.CorrelationId = command.CorrelationId;
                await PublishAsync(@event);
            }
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public async Task UpdateAsync(TestCaseEntity entity, ICommand command)
        {
            // Only UpdateTestCase and UpdateTestCaseAutomation are handled; any other command
            // returns without checks or context data.
            if (command is UpdateTestCase updateCommand)
            {
                // A non-empty connector test case id marks the entity as external, and the update
                // is rejected unless the command allows it; Guid.Empty counts as not external.
                if (!updateCommand.AllowExternalEntity && entity.ConnectorTestCaseId.HasValue && entity.ConnectorTestCaseId.Value != Guid.Empty)
                {
                    throw new CustomInvalidOperationException(
                        ApplicationErrorCode.InvalidOperation_TestManagement_External_Entity,
                        ErrorCodes.InvalidOperation_TestManagement_External_Entity,
                        new KeyValuePair<string, object>("id", entity.Id));
                }

                // Compares the requested id with the stored one, e.g. stored null and requested X
                // gives true, while both null gives false and skips the uniqueness check.
                var isAutomationChanging = updateCommand.AutomationId != entity.AutomationId;
                // The flag is stored whether true or false, and before the uniqueness check, so it
                // is already set if that check throws.
                SetContextData(IsAutomationChangingProperty, isAutomationChanging);
                if (isAutomationChanging)
                {
                    await EnsureAutomationIsUnique(updateCommand.AutomationId);
                }

                return;
            }

            // The automation-only update does not run the external-entity check.
            if (command is UpdateTestCaseAutomation updateAutomationCommand)
            {
                var isAutomationChanging = updateAutomationCommand.AutomationId != entity.AutomationId;
                SetContextData(IsAutomationChangingProperty, isAutomationChanging);
                if (isAutomationChanging)
                {
                    await EnsureAutomationIsUnique(updateAutomationCommand.AutomationId);
                }

                // The warning is logged when the entity has no automation id but has both a test
                // case name and a project name, or whenever the stored id differs from the
                // requested one.
                if ((entity.AutomationId == null && entity.AutomationTestCaseName != null && entity.AutomationProjectName != null) || entity.AutomationId != updateAutomationCommand.AutomationId)
                {
                    _logger.LogWarning("Automation ID is null on entity. This is probably an unresolved error. Command: {Command}.", updateAutomationCommand);
                }

                return;
            }
        }


        /// <summary>
        /// Patches the entity.
        /// </summary>
        /// <param name="patchCommand">The patch command.</param>
        /// <param name="allowExternalEntity">Whether an external entity may be patched.</param>
        /// <returns></returns>
        public async Task PatchAsync(
            Patch<TestCaseDto> patchCommand,
            bool allowExternalEntity)
        {
            // The flag goes into context data before PatchEntityAsync runs, since that call
            // receives no such parameter.
            SetContextData(AllowExternalEntityProperty, allowExternalEntity);
            // AutoMapper converts the DTO patch operations into operations on the entity type,
            // which is what PatchEntityAsync takes.
            var patchDocument = _mapper.Map<JsonPatchDocument<TestCaseEntity>>(patchCommand.PatchDocument);

            await PatchEntityAsync(
            patchCommand,
            patchDocument,
            patchCommand.Id);
        }

        /// <summary>
        /// Sends the commands one at a time, awaiting each before the next; an empty array sends
        /// nothing.
        /// </summary>
        private async Task TrackObjectModification(
            ObjectType objectType,
            Guid[] objectIds)
        {
            foreach (var objectId in objectIds)
            {
                // Each command is given the current operation context from
                // _operationContextAccessor before it is sent.
                var command = new TrackModification
                {
                    ObjectType = objectType,
                    ObjectId = objectId,
                }.UseCommandContext(_operationContextAccessor);
                await _simpleServiceBus.Send<TrackModification>(command);
            }
        }

        /// <summary>
        /// Only enqueues the export, it does not run it; tenant and user are read from the current
        /// operation context now and passed in the input, together with the test case id.
        /// </summary>
        public async Task ExportTestCases(Guid testCaseId)
        {
            await _backgroundTaskScheduler.EnqueueAsync<
                IExportTestCasesBackgroundTaskExecutor,
                ExportTestCasesBackgroundTaskExecutor.Input>(
                new()
                {
                    TenantKey = _operationContextAccessor.OperationContext.TenantKey,
                    UserId = _operationContextAccessor.OperationContext.UserId,
                    TestCaseId = testCaseId
                });
        }
    }
}
