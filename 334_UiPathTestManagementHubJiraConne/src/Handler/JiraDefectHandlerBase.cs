/*
 * Handles the create-defect command by queuing the actual Jira work as a background task of type
 * TTask instead of calling Jira inline. It runs an optional validation hook first, maps the
 * command into task arguments, and enqueues them with the current operation context attached. It
 * then publishes a ConnectorDefectSynced event with InProgress status, keyed by the command's
 * correlation id and defect id.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Jira.Connector.Handler;

public abstract class JiraDefectHandlerBase<TTask> : IConnectorCommandHandler<CreateConnectorDefect>
    where TTask : JiraCreateDefectBackgroundTaskHandlerBase
{
    private readonly ILogger<JiraDefectHandlerBase<TTask>> _logger;
    private readonly IBackgroundTaskService<JiraBackgroundTask> _taskService;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IOperationContextAccessor _operationContext;
    protected readonly IMapper _mapper;


    protected JiraDefectHandlerBase(ILogger<JiraDefectHandlerBase<TTask>> logger, IMapper mapper,
        IBackgroundTaskService<JiraBackgroundTask> taskService, ISimpleServiceBus simpleServiceBus,
        IOperationContextAccessor operationContext)
    {
        _logger = logger;
        _mapper = mapper;
        _taskService = taskService;
        _simpleServiceBus = simpleServiceBus;
        _operationContext = operationContext;
    }

    public async Task Handle(CreateConnectorDefect message)
    {
        _logger.LogInformation($"Received {nameof(CreateConnectorDefect)} command: {message}");
        // Subclasses can throw from this hook to reject the command; the task is then never queued
        // and no event is published.
        await ValidateDefectConnectionAsync(message);

        // JiraDefectProfile renames fields on the way: the command's Id becomes TmDefectId,
        // ProjectId becomes TmProjectId, and TestCaseLogId becomes TmTestCaseLogId.
        var args = _mapper.Map<JiraCreateDefectBackgroundTaskArgs>(message);
        // The enqueue task is awaited, so a failure to queue fails this command before the
        // in-progress event goes out.
        await _taskService.EnqueueAsync<TTask>(args, new BackgroundTaskOptions().WithContext(_operationContext));

        // This only reports that the work has started; the event carries no Jira key yet.
        ConnectorDefectSynced defectEvent = new()
        {
            CorrelationId = message.CorrelationId,
            Id = message.Id,
            SyncStatus = SyncStatus.InProgress
        };

        await _simpleServiceBus.Publish(defectEvent);
    }

    /// <summary>
    /// The default accepts every command; derived handlers override it to check the connection.
    /// </summary>
    protected virtual Task ValidateDefectConnectionAsync(CreateConnectorDefect createDefect) => Task.CompletedTask;
}
