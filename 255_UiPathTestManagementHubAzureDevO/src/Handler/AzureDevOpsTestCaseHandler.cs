/*
 * Keeps the test case link records in step with Test Management test case events and queues
 * automation update background tasks. A created event stores the Test Management id on the link
 * record named by its connector id. An updated event writes the automation fields through the
 * service, while a deleted event clears them before deleting the record. In both of those cases
 * the service reports whether the automation changed, and a task is enqueued only then, after the
 * connection is confirmed to exist. Not-found errors from the service are logged as warnings.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Handler
{
    /// <summary>
    /// handles the test case events received from TM throug the SBE component
    /// through the handler we update the test case entity in AzureDevOpsConnactor.DB with the TM id
    /// </summary>
    public class AzureDevOpsTestCaseHandler :
          IConnectorEventHandler<TestCaseCreated>,
          IConnectorEventHandler<TestCaseDeleted>,
          IConnectorEventHandler<TestCaseUpdated>
    {
        private readonly ILogger<AzureDevOpsTestCaseHandler> _logger;
        private readonly IMapper _mapper;
        private readonly IAzureDevOpsTestCaseService _testCaseService;
        private readonly IAzureDevOpsConnectionService _connectionService;
        private readonly IBackgroundTaskService<AzureDevOpsBackgroundTask> _taskService;
        private readonly IOperationContextAccessor _operationContext;

        public AzureDevOpsTestCaseHandler(ILogger<AzureDevOpsTestCaseHandler> logger, IMapper mapper,
            IAzureDevOpsTestCaseService testCaseService, IAzureDevOpsConnectionService connectionService,
            IBackgroundTaskService<AzureDevOpsBackgroundTask> taskService,
            IOperationContextAccessor operationContext)
        {
            _logger = logger;
            _mapper = mapper;
            _testCaseService = testCaseService;
            _connectionService = connectionService;
            _taskService = taskService;
            _operationContext = operationContext;
        }

        public async Task Handle(TestCaseCreated message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseCreated)} event: {message}");

            // Both null and the empty Guid mean there is no link record to update.
            if (message.ConnectorTestCaseId.HasValue && message.ConnectorTestCaseId.Value != default(Guid))
            {
                var updateTmTestCaseId = _mapper.Map<UpdateTmEntityId>(message);
                try
                {
                    await _testCaseService.UpdateTmEntityIdAsync(updateTmTestCaseId);
                }
                catch (CustomNotFoundException e)
                {
                    _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
                }
            }
        }

        public async Task Handle(TestCaseUpdated message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseUpdated)} event: {message}");
            // Mapped without an id guard, unlike the created and deleted events.
            var updateAutomationDetails = _mapper.Map<UpdateAutomationDetails>(message);
            try
            {
                // The service returns the stored test case and whether its automation changed; no
                // task is queued when it did not change.
                var (testCaseDto, automationChanged) = await _testCaseService.UpdateAutomationIdAsync(updateAutomationDetails);

                if (automationChanged)
                {
                    // The task arguments take the connection and work item from the stored record
                    // and the automation fields from the event.
                    AzureDevOpsUpdateAutomationBackgroundTaskArgs args =
                        new()
                        {
                            ConnectionId = testCaseDto.ConnectionId,
                            TestCaseWorkItemId = testCaseDto.AzureDevOpsId,
                            AutomationId = updateAutomationDetails.AutomationId,
                            AutomationProjectName = updateAutomationDetails.AutomationProjectName,
                            AutomationTestCaseName = updateAutomationDetails.AutomationTestCaseName
                        };
                    await EnqueueUpdateBackgroundTask(args);
                }
            }
            catch (CustomNotFoundException e)
            {
                _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
            }
        }
        
        public async Task Handle(TestCaseDeleted message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseDeleted)} event: {message}");

            // Null and the empty Guid both mean no link record exists, so nothing is cleared or
            // deleted.
            if (message.ConnectorTestCaseId is null || message.ConnectorTestCaseId.Value == default(Guid))
            {
                return;
            }

            // Mapped before the try, so a mapping failure is not caught by the not-found handler.
            var deleteTestCase = _mapper.Map<DeleteConnectorEntity>(message);
            try
            {
                // A command with only TmTestCaseId set leaves the automation fields at their
                // defaults. It runs before DeleteAsync while the record still exists, and the
                // returned record supplies the ids the task needs after deletion.
                var (testCaseDto, automationChanged) = await _testCaseService.UpdateAutomationIdAsync(
                    new UpdateAutomationDetails()
                        { TmTestCaseId = message.Id });
                await _testCaseService.DeleteAsync(deleteTestCase);

                if (automationChanged)
                {
                    // No automation fields are set, so the task receives them at their defaults.
                    AzureDevOpsUpdateAutomationBackgroundTaskArgs args =
                        new ()
                        {
                            ConnectionId = testCaseDto.ConnectionId,
                            TestCaseWorkItemId = testCaseDto.AzureDevOpsId
                        };
                    await EnqueueUpdateBackgroundTask(args);
                }
            }
            catch (CustomNotFoundException e)
            {
                // A not-found from either the update or the delete lands here; if the delete
                // throws, no task is enqueued.
                _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
            }
        }

        /// <summary>
        /// Enqueues only when the connection record exists; otherwise it logs a warning and
        /// returns, so a test case whose connection is gone gets no task.
        /// </summary>
        private async Task EnqueueUpdateBackgroundTask(AzureDevOpsUpdateAutomationBackgroundTaskArgs args)
        {
            var connectionDto = await _connectionService.GetByIdAsync(args.ConnectionId);

            if (connectionDto is null)
            {
                _logger.LogWarning($"Connection not found: {args.ConnectionId}");
                return;
            }

            await _taskService.EnqueueAsync<AzureDevOpsUpdateAutomationBackgroundTaskHandler>(
                args,
                new BackgroundTaskOptions().WithContext(_operationContext)
            );
        }
    }
}
