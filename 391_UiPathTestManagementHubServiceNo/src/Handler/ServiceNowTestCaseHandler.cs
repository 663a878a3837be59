/*
 * Keeps ServiceNow test case mapping rows and their automation links in step with test management
 * test case events. Created events store the new test management id on the connector's row.
 * Updated events change the stored automation id and, only when it actually changed and the
 * connection's token passes the test case capability check, queue a ServiceNow automation update.
 * Deleted events run the automation update with no automation fields, delete the row, and queue an
 * update without automation details. Not-found errors from the services are logged as warnings and
 * swallowed.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Handler;

public class ServiceNowTestCaseHandler :
    IConnectorEventHandler<TestCaseCreated>,
    IConnectorEventHandler<TestCaseUpdated>,
    IConnectorEventHandler<TestCaseDeleted>
{
    private readonly ILogger<ServiceNowTestCaseHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IServiceNowTestCaseService _testCaseService;
    private readonly IServiceNowConnectionService _connectionService;
    private readonly IBackgroundTaskService<ServiceNowBackgroundTask> _taskService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public ServiceNowTestCaseHandler(ILogger<ServiceNowTestCaseHandler> logger, IMapper mapper,
        IServiceNowTestCaseService testCaseService, IServiceNowConnectionService connectionService,
        IBackgroundTaskService<ServiceNowBackgroundTask> taskService,
        IOperationContextAccessor operationContextAccessor)
    {
        _logger = logger;
        _mapper = mapper;
        _testCaseService = testCaseService;
        _connectionService = connectionService;
        _taskService = taskService;
        _operationContextAccessor = operationContextAccessor;
    }

    public async Task Handle(TestCaseCreated message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseCreated)} event: {message}");

        // Ack the event/prevent requeue if the Connector did not create the test case
        if (!message.ConnectorTestCaseId.HasValue || message.ConnectorTestCaseId.Value == default)
            return;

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

    /// <summary>
    /// Unlike create and delete, there is no ConnectorTestCaseId guard; every update is passed to
    /// the test case service.
    /// </summary>
    public async Task Handle(TestCaseUpdated message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseUpdated)} event: {message}");

        var updateAutomationDetails = _mapper.Map<UpdateAutomationDetails>(message);
        try
        {
            var automationChangedResult = await _testCaseService.UpdateAutomationIdAsync(updateAutomationDetails);
            // When the stored automation did not change, nothing is sent to ServiceNow.
            if (!automationChangedResult.AutomationChanged)
                return;
            // The connection is loaded only to read its token for the capability check below.
            var connectionDto = await _connectionService.GetByIdAsync(automationChangedResult.TestCase.ConnectionId);

            // If the check fails, the change made by UpdateAutomationIdAsync is kept but no task
            // is queued.
            if (!await _connectionService.CheckTestCaseCapabilityByTokenAsync(connectionDto.Token))
            {
                return;
            }

            // The ServiceNow SysId and connection come from the changed test case row; the
            // automation fields come from the mapped event.
            var args = new ServiceNowUpdateAutomationBackgroundTaskArgs
            {
                ConnectionId = automationChangedResult.TestCase.ConnectionId,
                TestCaseSysId = automationChangedResult.TestCase.SysId,
                AutomationId = updateAutomationDetails.AutomationId,
                AutomationProjectName = updateAutomationDetails.AutomationProjectName,
                AutomationTestCaseName = updateAutomationDetails.AutomationTestCaseName
            };

            // EnqueueUpdateBackgroundTask loads the connection again and queues only if it exists.
            await EnqueueUpdateBackgroundTask(args);
        }
        catch (CustomNotFoundException e)
        {
            _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
        }
    }

    public async Task Handle(TestCaseDeleted message)
    {
        _logger.LogInformation($"Received {nameof(TestCaseDeleted)} event: {message}");
        
        // Ack the event/prevent requeue if the Connector did not create the test case
        if (!message.ConnectorTestCaseId.HasValue || message.ConnectorTestCaseId.Value == default)
            return;

        var deleteTestCase = _mapper.Map<DeleteConnectorEntity>(message);
        try
        {
            // Only TmTestCaseId is set, so every automation field is left at its default for the
            // service to compare with the stored automation; the result is taken before
            // DeleteAsync and holds the ConnectionId and SysId still needed after deletion.
            var automationChangedResult = await _testCaseService.UpdateAutomationIdAsync(new UpdateAutomationDetails
            {
                TmTestCaseId =  message.Id
            });

            await _testCaseService.DeleteAsync(deleteTestCase);

            if (!automationChangedResult.AutomationChanged)
                return;
            // No automation fields are set, so the queued task carries no automation for this
            // SysId; unlike the update path, no token capability check is made.
            var args = new ServiceNowUpdateAutomationBackgroundTaskArgs
            {
                ConnectionId = automationChangedResult.TestCase.ConnectionId,
                TestCaseSysId = automationChangedResult.TestCase.SysId
            };

            await EnqueueUpdateBackgroundTask(args);
        }
        catch (CustomNotFoundException e)
        {
            _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
        }
    }

    /// <summary>
    /// A missing connection is logged and skipped instead of throwing, so Handle still completes
    /// normally.
    /// </summary>
    private async Task EnqueueUpdateBackgroundTask(ServiceNowUpdateAutomationBackgroundTaskArgs args)
    {
        var connectionDto = await _connectionService.GetByIdAsync(args.ConnectionId);
        if (connectionDto == null)
        {
            _logger.LogWarning($"Connection not found: {args.ConnectionId}");
            return;
        }

        // The options are built from the current operation context through WithContext.
        await _taskService.EnqueueAsync<ServiceNowUpdateAutomationBackgroundTaskHandler>(args, new BackgroundTaskOptions().WithContext(_operationContextAccessor));
    }
}
