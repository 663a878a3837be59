/*
 * Accepts the create-defect command for qTest and hands the actual work to a background task
 * rather than doing it inline. The command is logged and mapped to
 * QtestCreateDefectBackgroundTaskArgs. It is then queued for
 * QtestCreateDefectBackgroundTaskHandler with options built from the current operation context.
 * Finally an InProgress ConnectorDefectSynced event is published with the command's correlation id
 * and defect id.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Qtest.Connector.Handlers;

using UiPath.TestManagementHub.WebApiCommon;

public sealed class QtestDefectHandler(
    ILogger<QtestDefectHandler> logger,
    IMapper mapper,
    IBackgroundTaskService<QtestBackgroundTask> taskService,
    ISimpleServiceBus simpleServiceBus,
    IOperationContextAccessor operationContextAccessor)
    : IConnectorCommandHandler<CreateConnectorDefect>
{
    public async Task Handle(CreateConnectorDefect message)
    {
        logger.LogInformation(
            "Received Qtest {} command: {}",
            nameof(CreateConnectorDefect),
            message);

        var mapped = mapper.Map<QtestCreateDefectBackgroundTaskArgs>(
            message);

        // The publish below runs only after this await succeeds, so a failed enqueue throws and no
        // in-progress event goes out.
        await taskService
            .EnqueueAsync<QtestCreateDefectBackgroundTaskHandler>(
                mapped,
                new BackgroundTaskOptions().WithContext(operationContextAccessor));

        // The app is told the defect is in progress as soon as the task is queued; the task
        // reports the outcome when it has run.
        var syncInProgress = new ConnectorDefectSynced
        {
            CorrelationId = message.CorrelationId,
            Id = message.Id,
            SyncStatus = SyncStatus.InProgress
        };

        // Id is the test-management defect id from the command, so the app can match this status
        // to the defect it asked for.
        await simpleServiceBus
            .Publish<ConnectorDefectSynced>(syncInProgress);
    }
}
