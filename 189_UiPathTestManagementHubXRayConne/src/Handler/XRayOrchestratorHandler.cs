/*
 * Reacts to OrchestratorTestExecutionSynchronized by mapping the event to
 * XRayOrchestratorBackgroundTaskArgs and queueing an XRayOrchestratorBackgroundTaskHandler task,
 * instead of doing the work inline. The queued task carries the event's correlation id and the
 * current tenant. It uses the test execution id as its deduplication scope.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.XRay.Connector.Handler;

public class XRayOrchestratorHandler : IConnectorEventHandler<OrchestratorTestExecutionSynchronized>
{
    private readonly ILogger<XRayOrchestratorHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IBackgroundTaskService<XRayBackgroundTask> _taskService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public XRayOrchestratorHandler(
        ILogger<XRayOrchestratorHandler> logger,
        IMapper mapper,
        IBackgroundTaskService<XRayBackgroundTask> taskService,
        IOperationContextAccessor operationContextAccessor)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _mapper = mapper;
        _taskService = taskService;
        _operationContextAccessor = operationContextAccessor;
    }
    
    public async Task Handle(OrchestratorTestExecutionSynchronized message)
    {
        _logger.LogDebug($"Handling event {nameof(OrchestratorTestExecutionSynchronized)}: {message}");

        var args = _mapper.Map<XRayOrchestratorBackgroundTaskArgs>(message);

        // The test execution id is the deduplication scope, so any deduplication the task service
        // applies works per test execution. For example, two events for the same TmTestExecutionId
        // share one scope.
        var deduplicationScope = args.TmTestExecutionId.ToString();

        // TenantId is read from the current operation context, so Handle must run where that
        // context is set. The type argument chooses the task handler that will receive args.
        await _taskService.EnqueueAsync<XRayOrchestratorBackgroundTaskHandler>(args,
            new BackgroundTaskOptions() { CorrelationId = message.CorrelationId, TenantId = _operationContextAccessor.OperationContext.TenantKey, DeduplicationScope = deduplicationScope });
    }
}
