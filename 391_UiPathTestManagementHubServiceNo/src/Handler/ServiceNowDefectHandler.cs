/*
 * Handles a CreateConnectorDefect command by mapping it to ServiceNow defect task arguments and
 * queuing ServiceNowCreateDefectBackgroundTaskHandler with options built from the current
 * operation context. It then publishes ConnectorDefectSynced with the command's correlation id and
 * defect id. The ServiceNow call itself happens later in the background task, so this handler
 * returns once the task is queued and the event is published.
 */
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Handler;

public class ServiceNowDefectHandler : IConnectorCommandHandler<CreateConnectorDefect>
{
    private readonly ILogger<ServiceNowDefectHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IBackgroundTaskService<ServiceNowBackgroundTask> _taskService;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public ServiceNowDefectHandler(ILogger<ServiceNowDefectHandler> logger, IMapper mapper,
        IBackgroundTaskService<ServiceNowBackgroundTask> taskService, ISimpleServiceBus simpleServiceBus, IOperationContextAccessor operationContextAccessor)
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

        var args = _mapper.Map<ServiceNowCreateDefectBackgroundTaskArgs>(message);
        // The enqueue is awaited before publishing, so if it throws no ConnectorDefectSynced event
        // is sent.
        await _taskService.EnqueueAsync<ServiceNowCreateDefectBackgroundTaskHandler>(args, new BackgroundTaskOptions().WithContext(_operationContextAccessor));

        // SyncStatus is always Success here: it reports that the task was queued, not the outcome
        // of the background task in ServiceNow.
        var id = new ConnectorDefectSynced
        {
            CorrelationId = message.CorrelationId,
            Id = message.Id,
            SyncStatus = SyncStatus.Success

        };

        await _simpleServiceBus.Publish(id);
    }
}
