/*
 * Reacts to an Orchestrator test execution being synchronized by mapping the event to task
 * arguments and queuing ServiceNowOrchestratorBackgroundTaskHandler. The task carries the event's
 * correlation id, the current tenant key and a deduplication scope built from the test execution
 * id. No ServiceNow work is done in the handler itself.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Handler;

public class ServiceNowOrchestratorHandler : IConnectorEventHandler<OrchestratorTestExecutionSynchronized>
{
    private readonly ILogger<ServiceNowOrchestratorHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IBackgroundTaskService<ServiceNowBackgroundTask> _taskService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public ServiceNowOrchestratorHandler(ILogger<ServiceNowOrchestratorHandler> logger, IMapper mapper,
        IBackgroundTaskService<ServiceNowBackgroundTask> taskService,
        IOperationContextAccessor operationContextAccessor)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _taskService = taskService;
        _operationContextAccessor = operationContextAccessor;
    }

    public async Task Handle(OrchestratorTestExecutionSynchronized message)
    {
        _logger.LogInformation($"Received {nameof(OrchestratorTestExecutionSynchronized)} event: {message}");
        var args = _mapper.Map<ServiceNowOrchestratorBackgroundTaskArgs>(message);
        // The scope string is the test execution id, so every task queued for the same execution
        // shares one deduplication scope, while different executions get different scopes.
        string deduplicationScope = args.TmTestExecutionId.ToString();

        // The options are filled in directly instead of through WithContext; TenantId comes from
        // the current operation context's TenantKey, so this must run inside an operation that has
        // one.
        await _taskService.EnqueueAsync<ServiceNowOrchestratorBackgroundTaskHandler>(args, new()
        {
            CorrelationId = message.CorrelationId,
            TenantId = _operationContextAccessor.OperationContext.TenantKey,
            DeduplicationScope = deduplicationScope
        }, default);
    }
}
