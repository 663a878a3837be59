/*
 * Turns a create-defect command into queued background work. The command is mapped to task
 * arguments and enqueued for RedmineCreateDefectBackgroundTaskHandler along with the current
 * operation context. Only after the enqueue succeeds is an in-progress sync event published,
 * carrying the command's correlation id and id.
 */
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using AutoMapper;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Redmine.Connector.Handler;

public sealed class RedmineDefectHandler : IConnectorCommandHandler<CreateConnectorDefect>
{

    private readonly ILogger<RedmineDefectHandler> _logger;
    private readonly IMapper _mapper;
    /// <summary>
    /// Queue typed by RedmineBackgroundTask, into which the defect creation work is enqueued.
    /// </summary>
    private readonly IBackgroundTaskService<RedmineBackgroundTask> _taskService;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public RedmineDefectHandler(
        ILogger<RedmineDefectHandler> logger,
        IMapper mapper,
        IBackgroundTaskService<RedmineBackgroundTask> taskService,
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
        // Logs the whole message through its string form, so whatever its ToString exposes ends up
        // in the log.
        _logger.LogInformation($"Received {nameof(CreateConnectorDefect)} command: {message}");

        var args = _mapper.Map<RedmineCreateDefectBackgroundTaskArgs>(message);

        // The options take the current operation context, so it travels with the queued task.
        await _taskService.EnqueueAsync<RedmineCreateDefectBackgroundTaskHandler>(args,
            new BackgroundTaskOptions().WithContext(_operationContextAccessor));

        // notify the app that connector started handling the request
        var @event = new ConnectorDefectSynced
        {
            CorrelationId = message.CorrelationId,
            Id = message.Id,
            SyncStatus = SyncStatus.InProgress
        };
        // If the enqueue throws, this line is never reached and no in-progress status is
        // announced.
        await _simpleServiceBus.Publish(@event);
    }
}
