/*
 * Turns a CreateConnectorDefect command into a background task and then reports the defect as
 * synced. The command is mapped to task arguments and enqueued with options built from the current
 * operation context. A ConnectorDefectSynced event then goes out with the command's correlation id
 * and defect id. The event is published without waiting for the task to run, so it reflects only
 * that the task was queued.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Handler
{
    public sealed class AzureDevOpsDefectHandler : IConnectorCommandHandler<CreateConnectorDefect>
    {
        private readonly ILogger<AzureDevOpsDefectHandler> _logger;
        private readonly IMapper _mapper;
        private readonly IBackgroundTaskService<AzureDevOpsBackgroundTask> _taskService;
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public AzureDevOpsDefectHandler(
            ILogger<AzureDevOpsDefectHandler> logger,
            IMapper mapper,
            IBackgroundTaskService<AzureDevOpsBackgroundTask> taskService,
            ISimpleServiceBus simpleServiceBus,
            IOperationContextAccessor operationContextAccessor)
        {
            _logger = logger;
            _mapper = mapper;
            _taskService = taskService;
            _simpleServiceBus = simpleServiceBus;
            _operationContextAccessor = operationContextAccessor;
        }

        public async Task Handle(CreateConnectorDefect message)
        {
            _logger.LogInformation($"Received {nameof(CreateConnectorDefect)} command: {message}");
            var createDefect = _mapper.Map<AzureDevOpsCreateDefectBackgroundTaskArgs>(message);

            // If enqueueing throws, nothing is published, so no success event exists for a task
            // that was never queued.
            await _taskService.EnqueueAsync<AzureDevOpsCreateDefectBackgroundTaskHandler>(
                createDefect,
                new BackgroundTaskOptions().WithContext(_operationContextAccessor)
            );

            // SyncStatus.Success is fixed here; a later failure of the background task does not
            // change this event.
            var connectorDefectSynced = new ConnectorDefectSynced
            {
                CorrelationId = message.CorrelationId, Id = message.Id, SyncStatus = SyncStatus.Success
            };
            await _simpleServiceBus.Publish(connectorDefectSynced);
        }
    }
}
