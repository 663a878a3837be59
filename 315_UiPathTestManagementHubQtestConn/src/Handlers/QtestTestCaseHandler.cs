/*
 * Handles Test Manager test case events for the qTest connector. A create links the connector test
 * case to its new Test Manager id. An update or delete may change the linked automation; when it
 * does, a background task is queued to update qTest, but only if the connection still exists. A
 * CustomNotFoundException on update or delete is logged as a warning, so the event does not fail;
 * other exceptions propagate.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Qtest.Connector.Handlers;

public class QtestTestCaseHandler:
    IConnectorEventHandler<TestCaseCreated>,
    IConnectorEventHandler<TestCaseDeleted>,
    IConnectorEventHandler<TestCaseUpdated>
{
    private readonly ILogger<QtestTestCaseHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IQtestTestCaseService _testCaseService;
    private readonly IQtestConnectionService _connectionService;
    private readonly IBackgroundTaskService<QtestBackgroundTask> _taskService;
    private readonly IOperationContextAccessor _operationContext;

    public QtestTestCaseHandler(
        ILogger<QtestTestCaseHandler> logger,
        IMapper mapper,
        IQtestTestCaseService testCaseService,
        IQtestConnectionService connectionService,
        IBackgroundTaskService<QtestBackgroundTask> taskService,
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
        // Null or empty means the test case did not come from this connector, so the handler exits
        // before calling the service.
        if(message.ConnectorTestCaseId == null || message.ConnectorTestCaseId.Value == Guid.Empty)
        {
            return;
        }
        await _testCaseService.UpdateTmEntityIdAsync(message.ConnectorTestCaseId.Value, message.Id);
    }

    public async Task Handle(TestCaseUpdated message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseUpdated)} event: {message}");
        // The service reports both the stored test case and whether its automation changed; only a
        // change queues a background task.
        var updateAutomationDetails = _mapper.Map<UpdateAutomationDetails>(message);
        try
        {
            var (testCaseDto, automationChanged) = await _testCaseService.UpdateAutomationIdAsync(updateAutomationDetails);
            if (automationChanged)
            {
                // The task carries the connection and qTest ids from the stored test case, and the
                // automation id and names from the event.
                var args = new QtestUpdateAutomationBackgroundTaskArgs
                {
                    ConnectionId = testCaseDto.ConnectionId,
                    TestCaseQtestId = testCaseDto.QtestId,
                    AutomationId = updateAutomationDetails.AutomationId,
                    AutomationProjectName = updateAutomationDetails.AutomationProjectName,
                    AutomationTestCaseName = updateAutomationDetails.AutomationTestCaseName
                };
                await EnqueueUpdateBackgroundTask(args);
            }
        }
        catch (CustomNotFoundException e)
        {
            // Test case not present in Qtest
            _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
        }
    }

    public async Task Handle(TestCaseDeleted message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseDeleted)} event: {message}");
        if(message.ConnectorTestCaseId == null || message.ConnectorTestCaseId.Value == Guid.Empty)
        {
            return;
        }
        try
        {
            // The lookup runs before the delete so the record's AutomationId, ConnectionId and
            // QtestId are still available for the clearing task. The lookup uses the Test Manager
            // id, while the delete uses the connector id.
            var qtestTestCaseToDelete = await _testCaseService.GetQtestTestCaseByTmTestCaseIdAsync(message.Id);
            await _testCaseService.DeleteAsync(message.ConnectorTestCaseId.Value);
            
            // Qtest TestCase is from a automated project so clear automation id
            if (qtestTestCaseToDelete != null && qtestTestCaseToDelete.AutomationId != null)
            {
                // AutomationId and the names are left unset, so the queued task carries no
                // automation for this qTest test case.
                var taskArgs = new QtestUpdateAutomationBackgroundTaskArgs
                {
                    ConnectionId = qtestTestCaseToDelete.ConnectionId,
                    TestCaseQtestId = qtestTestCaseToDelete.QtestId
                };
                await EnqueueUpdateBackgroundTask(taskArgs);
            }
        }
        catch (CustomNotFoundException e)
        {
            // Test case not present in Qtest
            _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
        }
    }

    /// <summary>
    /// Queues the automation update only when the connection can still be found; otherwise it logs
    /// a warning and queues nothing. WithContext carries the current operation context into the
    /// background task.
    /// </summary>
    private async Task EnqueueUpdateBackgroundTask(QtestUpdateAutomationBackgroundTaskArgs args)
    {
        var connectionDto = await _connectionService.GetByIdAsync(args.ConnectionId);
        if (connectionDto == null)
        {
            _logger.LogWarning($"Connection not found: {args.ConnectionId}");
            return;
        }
        await _taskService.EnqueueAsync<QtestUpdateAutomationBackgroundTaskHandler>(
            args,
            new BackgroundTaskOptions().WithContext(_operationContext)
        );
    }
}
