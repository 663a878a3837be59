/*
 * Handles the connector's create-defect command. It maps the command into background-task
 * arguments, queues a WebHookCreateDefectBackgroundTaskHandler run carrying the current operation
 * context, and then publishes a ConnectorDefectSynced event for the defect. Queuing and publishing
 * are awaited in order, so if queuing throws, no event goes out.
 */
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.WebHook.Connector.Handler
{
    public class WebHookDefectHandler : IConnectorCommandHandler<CreateConnectorDefect>
    {
        private readonly ILogger<WebHookDefectHandler> _logger;
        private readonly IMapper _mapper;
        private readonly IBackgroundTaskService<WebHookBackgroundTask> _taskService;
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IOperationContextAccessor _contextAccessor;

        public WebHookDefectHandler(ILogger<WebHookDefectHandler> logger,
            IMapper mapper,
            IBackgroundTaskService<WebHookBackgroundTask> taskService,
            ISimpleServiceBus simpleServiceBus,
            IOperationContextAccessor contextAccessor)
        {
            _logger = logger;
            _mapper = mapper;
            _taskService = taskService;
            _simpleServiceBus = simpleServiceBus;
            _contextAccessor = contextAccessor;
        }

        public async Task Handle(CreateConnectorDefect message)
        {
            _logger.LogInformation($"Received {nameof(CreateConnectorDefect)} command: {message}");
            // AutoMapper builds the task arguments from the command; without a configured map
            // between these two types this call throws.
            var args = _mapper.Map<WebHookCreateDefectBackgroundTaskArgs>(message);

            // WithContext builds the task options from the current operation context accessor, so
            // the queued work carries that context.
            await _taskService.EnqueueAsync<WebHookCreateDefectBackgroundTaskHandler>(args,
                new BackgroundTaskOptions().WithContext(_contextAccessor));

            // Success is published as soon as the task is queued, before delivery has run, so a
            // later delivery failure does not change this status.
            var connectorDefectSynced = new ConnectorDefectSynced
            {
                CorrelationId = message.CorrelationId,
                Id = message.Id,
                SyncStatus = SyncStatus.Success,
            };

            // Unlike the event from the webhook's defect endpoint, this one sets no Key or
            // ExternalUrl, only the ids and the status.
            await _simpleServiceBus.Publish(connectorDefectSynced);
        }
    }
}
