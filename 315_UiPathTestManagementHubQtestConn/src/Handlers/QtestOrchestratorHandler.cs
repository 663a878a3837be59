/*
 * Turns each Orchestrator test-execution-synchronized event into a queued qTest background task.
 * The handler holds no state of its own. It logs the event and maps it to
 * QtestOrchestratorBackgroundTaskArgs. It then enqueues a QtestOrchestratorBackgroundTaskHandler
 * run, tagged with the event's correlation id, the current tenant and a deduplication scope built
 * from the test execution id.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Qtest.Connector.Handlers;

using UiPath.TestManagementHub.WebApiCommon;

public class QtestOrchestratorHandler : IConnectorEventHandler<OrchestratorTestExecutionSynchronized>
{
    private readonly ILogger<QtestOrchestratorHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IBackgroundTaskService<QtestBackgroundTask> _taskService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public QtestOrchestratorHandler(
        ILogger<QtestOrchestratorHandler> logger,
        IMapper mapper,
        IBackgroundTaskService<QtestBackgroundTask> taskService,
        IOperationContextAccessor operationContextAccessor)
    {
        _logger = logger;
        _mapper = mapper;
        _taskService = taskService;
        _operationContextAccessor = operationContextAccessor;
    }

    public async Task Handle(OrchestratorTestExecutionSynchronized message)
    {
        // The message is interpolated into the string at call time, so its ToString result is
        // logged as plain text rather than as a structured property.
        _logger.LogInformation(
            $"Received {nameof(OrchestratorTestExecutionSynchronized)} event: {message}");

        var mapped = _mapper.Map<QtestOrchestratorBackgroundTaskArgs>(message);

        // The scope is the test-management execution id as text, so two events for the same
        // execution (say id 42 twice) get the same scope "42", while different executions never
        // share one.
        var deduplicationScope = mapped.TmTestExecutionId.ToString();
        await _taskService.EnqueueAsync<QtestOrchestratorBackgroundTaskHandler>(
            mapped,
            new BackgroundTaskOptions
            {
                CorrelationId = message.CorrelationId,
                TenantId = _operationContextAccessor.OperationContext.TenantKey,
                DeduplicationScope = deduplicationScope
            });
    }
}
