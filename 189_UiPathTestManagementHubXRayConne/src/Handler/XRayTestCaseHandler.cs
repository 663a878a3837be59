/*
 * Keeps the connector's test case records in step with test management test case events. A created
 * event that carries a connector test case id writes the test management id onto that record. An
 * updated event copies the event's automation id onto the stored record. A deleted event clears
 * the automation id and then deletes the record. Update and delete then queue an
 * XRayUpdateAutomationBackgroundTaskHandler task, but only when the record's connection can still
 * be loaded.
 */
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XRay.Connector.Handler;

public class XRayTestCaseHandler : IConnectorEventHandler<TestCaseCreated>, IConnectorEventHandler<TestCaseDeleted>,
    IConnectorEventHandler<TestCaseUpdated>
{
    private readonly ILogger<XRayTestCaseHandler> _logger;
    private readonly IXRayTestCaseService _testCaseService;
    private readonly IXRayConnectionService _xRayConnectionService;
    private readonly IBackgroundTaskService<XRayBackgroundTask> _taskService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public XRayTestCaseHandler(
        ILogger<XRayTestCaseHandler> logger,
        IXRayTestCaseService testCaseService,
        IXRayConnectionService xRayConnectionService,
        IBackgroundTaskService<XRayBackgroundTask> taskService,
        IOperationContextAccessor operationContextAccessor)
    {
        _logger = logger;
        _testCaseService = testCaseService;
        _xRayConnectionService = xRayConnectionService;
        _taskService = taskService;
        _operationContextAccessor = operationContextAccessor;
    }

    public async Task Handle(TestCaseCreated message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseCreated)} event: {message}");

        // A null or empty ConnectorTestCaseId means the test case has no connector record, so
        // nothing is written. The arguments are the connector record id first, then the test
        // management id.
        if (message.ConnectorTestCaseId is not null && message.ConnectorTestCaseId != Guid.Empty)
        {
            await _testCaseService.UpdateTmTestCaseIdAsync(message.ConnectorTestCaseId.Value, message.Id);
        }
    }

    public async Task Handle(TestCaseDeleted message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseDeleted)} event: {message}");

        // This is the same null-or-empty check as creation. An unlinked test case is skipped
        // entirely, without any lookup or log beyond the one above.
        var isMappedToXRay = message.ConnectorTestCaseId is not null && message.ConnectorTestCaseId != Guid.Empty;

        if (isMappedToXRay)
        {
            // The lookup uses the test management id, while the delete below uses
            // ConnectorTestCaseId.
            var testCaseDto = await _testCaseService.GetXRayTestCaseByTmTestCaseIdAsync(message.Id);

            if (testCaseDto is null)
            {
                _logger.LogWarning($"TestCase not found in XRayDb: {message.Id}");
                return;
            }

            // Remove tm automation mapping
            testCaseDto = await _testCaseService.UpdateAutomationIdAsync(testCaseDto.TmTestCaseId, null);
            // The dto returned by clearing the automation id is kept, so the connection id and
            // Jira key used for the task come from the record before it is deleted.
            await _testCaseService.DeleteXRayTestCaseAsync(message.ConnectorTestCaseId!.Value);

            // AutomationId and the automation names stay at their defaults here, unlike the update
            // path, so the task receives only the connection and Jira key.
            var updateAutomationBackgroundArgs = new XRayUpdateAutomationBackgroundTaskArgs() { ConnectionId = testCaseDto.ConnectionId, JiraKey = testCaseDto.JiraKey};
            
            await EnqueueUpdateBackgroundTask(updateAutomationBackgroundArgs);
        }
    }

    public async Task Handle(TestCaseUpdated message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseUpdated)} event: {message}");

        // Unlike create and delete, this path has no ConnectorTestCaseId check. An unlinked test
        // case simply finds no record and only logs a warning.
        var testCaseDto = await _testCaseService.GetXRayTestCaseByTmTestCaseIdAsync(message.Id);

        if (testCaseDto is null)
        {
            _logger.LogWarning($"TestCase not found in XRayDb: {message.Id}");
            return;
        }

        // update mapping
        testCaseDto = await _testCaseService.UpdateAutomationIdAsync(testCaseDto.TmTestCaseId, message.AutomationId);

        // The task gets the event's automation id and names together with the record's connection
        // and Jira key.
        var args = new XRayUpdateAutomationBackgroundTaskArgs
        {
            ConnectionId = testCaseDto.ConnectionId, JiraKey = testCaseDto.JiraKey,
            AutomationId = message.AutomationId,
            AutomationProjectName = message.AutomationProjectName,
            AutomationTestCaseName = message.AutomationTestCaseName
        };
        await EnqueueUpdateBackgroundTask(args);
    }

    private async Task EnqueueUpdateBackgroundTask(XRayUpdateAutomationBackgroundTaskArgs args)
    {
        // The connection is loaded only to confirm it exists. If it is missing, the method logs a
        // warning and queues nothing, after the local record has already been changed or deleted.
        var connectionDto = await _xRayConnectionService.GetByIdAsync(args.ConnectionId);
        if (connectionDto is null)
        {
            _logger.LogWarning($"Connection not found: {args.ConnectionId}");
            return;
        }

        // The task options are built from the operation context accessor, not set field by field
        // as in the orchestrator handler.
        await _taskService.EnqueueAsync<XRayUpdateAutomationBackgroundTaskHandler>(args, new BackgroundTaskOptions().WithContext(_operationContextAccessor));
    }
}
