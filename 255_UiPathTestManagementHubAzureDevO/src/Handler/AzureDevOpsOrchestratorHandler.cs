/*
 * Hands each synchronized Orchestrator test execution to an Azure DevOps background task. The
 * event is mapped to task arguments and enqueued with the event's correlation id and the tenant
 * from the current operation context. It also gets a deduplication scope keyed on the Test
 * Management test execution id.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Handler
{
    public class AzureDevOpsOrchestratorHandler : IConnectorEventHandler<OrchestratorTestExecutionSynchronized>
    {
        private readonly ILogger<AzureDevOpsOrchestratorHandler> _logger;
        private readonly IMapper _mapper;
        private readonly IBackgroundTaskService<AzureDevOpsBackgroundTask> _taskService;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public AzureDevOpsOrchestratorHandler(
            ILogger<AzureDevOpsOrchestratorHandler> logger,
            IMapper mapper,
            IBackgroundTaskService<AzureDevOpsBackgroundTask> taskService,
            IOperationContextAccessor operationContextAccessor)
        {
            _logger = logger;
            _mapper = mapper;
            _taskService = taskService;
            _operationContextAccessor = operationContextAccessor;
        }

        public async Task Handle(OrchestratorTestExecutionSynchronized message)
        {
            _logger.LogInformation($"Received {nameof(OrchestratorTestExecutionSynchronized)} event: {message}");
            var args = _mapper.Map<AzureDevOpsOrchestratorBackgroundTaskArgs>(message);
            // Keyed on the execution id, so repeated events for one execution share a scope: two
            // events for execution X both use X's Guid string.
            var deduplicationScope = args.TmTestExecutionId.ToString();

            await _taskService.EnqueueAsync<AzureDevOpsOrchestratorBackgroundTaskHandler>(
                args,
                new BackgroundTaskOptions
                {
                    CorrelationId = message.CorrelationId,
                    TenantId = _operationContextAccessor.OperationContext.TenantKey,
                    DeduplicationScope = deduplicationScope
                });
        }
    }
}
