/*
 * Handles connector defect sync events: each ConnectorDefectSynced message opens a DI scope,
 * resolves IDefectService and loads the defect by the message id. If the defect exists, its sync
 * status is updated from a mapped UpdateDefectSyncStatus command. An InProgress event also maps
 * and creates a connector defect record. A missing defect, or an InProgress event for a defect
 * that is already InProgress, ends handling early with only a log entry and no write.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.TestManagement.Handlers;

public class ConnectorDefectHandler : BaseEventHandler,
                                        IHandle<ConnectorDefectSynced>
{
    private readonly ILogger<ConnectorDefectHandler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IMapper _mapper;

    /// <summary>
    /// Throws at construction if DI supplies null for any dependency, so Handle can use the fields
    /// without null checks.
    /// </summary>
    public ConnectorDefectHandler(ILogger<ConnectorDefectHandler> logger,
                                    IServiceScopeFactory serviceScopeFactory,
                                    ISimpleServiceBus simpleServiceBus,
                                    IMapper mapper) : base(simpleServiceBus)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
    }

    public async Task Handle(ConnectorDefectSynced message)
    {
        _logger.LogInformation($"Received {nameof(ConnectorDefectSynced)} event: {message}");

        // A scope is created for each message and disposed when Handle returns, so the resolved
        // IDefectService lives only for this one event.
        using var scope = _serviceScopeFactory.CreateScope();
        var defectService = scope.ServiceProvider.GetRequiredService<IDefectService>();

        // Mapped before the lookup; used only if the defect exists and the event is not a repeated InProgress one.
        var updateSyncStaus = _mapper.Map<UpdateDefectSyncStatus>(message);
        // A null result means the id has no defect. The handler logs it and returns without
        // throwing, so the event is consumed and nothing changes.
        var defect = await defectService.GetAsync(message.Id, false);
        if (defect is null)
        {
            _logger.LogWarning("Defect is not found in db, defectId = {}", message.Id);
            return;
        }

        // An InProgress event for a defect already InProgress is skipped, so a repeated sync event does not update its
        // status or create a second connector defect.
        if (defect.SyncStatus == Connectors.ConnectorContract.Enums.SyncStatus.InProgress &&
            message.SyncStatus == Connectors.ConnectorContract.Enums.SyncStatus.InProgress)
        {
            _logger.LogInformation("Already external defect details are synced against this defect.");
            return;
        }

        // Every status that passes the checks above is saved here. Only InProgress then goes on to
        // create a connector defect; other statuses stop after this update.
        await defectService.UpdateDefectSyncStatusAsync(updateSyncStaus);

        switch (message.SyncStatus)
        {
            case Connectors.ConnectorContract.Enums.SyncStatus.InProgress:
                var createConnectorDefect = _mapper.Map<CreateConnectorDefect>(message);
                await defectService.CreateConnectorDefectAsync(createConnectorDefect);
                break;
            default:
                break;
        }
    }
}
